/*
 * Tests the age gate inside the pre-ad flow, along with the birth-year prompt text and the
 * privacy-policy button. The Gate helper builds the scene-0 canvas that AgeModule fills with one
 * CellYear per year. Choosing a cell saves the year and highlights it; Play then reports the year
 * to the server, stores it in the global settings and moves on to scene 1. Other tests check the
 * stored-year and hidden cases, the prompt for several system languages, and which policy page
 * opens for a bundle.
 */
using System;
using System.Linq;
using EvroNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The age gate.</summary>
public class AgeGateTests
{
	/// <summary>The gate canvas as scene 0 holds it: the year list, its cell prefab, Play and the scrollbar.</summary>
	static void Gate()
	{
		var canvas = new GameObject("Qualatra Age Verification", typeof(RectTransform));
		var content = new GameObject("Content", typeof(RectTransform));
		content.transform.SetParent(canvas.transform);
		var cell = new GameObject("Cell", typeof(RectTransform), typeof(Image), typeof(CellYear));
		new GameObject("Year", typeof(RectTransform), typeof(Text)).transform.SetParent(cell.transform);
		var play = new GameObject("Play", typeof(RectTransform), typeof(Button), typeof(PlayButton));
		play.transform.SetParent(canvas.transform);
		var scroll = new GameObject("Scrollbar", typeof(RectTransform), typeof(Scrollbar));
		scroll.transform.SetParent(canvas.transform);
		var module = canvas.AddComponent<AgeModule>();
		module.content = content.transform;
		// The cell becomes a prefab that the module copies once per year into the content object.
		module.cellYearPrefab = Player.Prefab(cell);
		module.playButton = play.GetComponent<Button>();
		module.scrollBarPrefab = scroll;
	}

	[Fact]
	public void AgeGate_lists_the_years_saves_and_marks_the_chosen_one_then_Play_logs_it_and_goes_on()
	{
		AdServer.Start();
		PreAd.Start(b => b.ageVerification = true, extra: Gate);
		Assert.True(Player.RunUntil(() => PreAd.Ad != null, 10));
		// The click closes the pre-ad; the gate then waits in scene 0.
		Player.Click(240, 600);
		Player.Frames(2);
		Assert.Null(PreAd.Ad);
		Assert.Equal(0, PreAd.Scene);

		AgeModule gate = AgeModule.Instance;
		int year = DateTime.Now.Year;
		// The years run from the current year down to 1901, one cell each, with the newest first.
		Assert.Equal(year - 1900, gate.cells.Count);
		Assert.Equal(year.ToString(), gate.content.GetChild(0).GetChild(0).GetComponent<Text>().text);
		Assert.False(gate.playButton.gameObject.activeSelf);
		// The first cell is picked before 1990, so the check below also proves that a later pick
		// removes the earlier highlight: only the chosen cell is blue with white text.
		gate.cells[0].OnClick();
		CellYear chosen = gate.cells.Single(c => c.year == 1990);
		chosen.OnClick();
		Assert.Equal(1990, PlayerPrefs.GetInt(gate.playerPrefsTag));
		Assert.Equal(new Color(0, 0, 1, 1), chosen.image.color);
		Assert.Equal(Color.white, chosen.text.color);
		Assert.All(gate.cells.Where(c => c != chosen), c => Assert.Equal((Color.white, Color.black), (c.image.color, c.text.color)));
		Assert.True(gate.playButton.gameObject.activeSelf);

		gate.playButton.GetComponent<PlayButton>().OnClick();
		Assert.Equal(1990, PreAd.Globals.ageVerifYear);
		// The year, the app version and the app name arrive as the query of age_gate.pl.
		Assert.True(AdServer.Got("/age_gate.pl y=1990&app_ver=1.0&app_name=mygame2&"));
		Assert.True(Player.RunUntil(() => PreAd.Scene == 1, 10));
	}

	[Theory]
	[InlineData(false, 1980, 1980)]
	[InlineData(true, 0, 1900)]
	public void AgeGate_is_skipped_with_a_stored_year_or_when_hidden(bool hidden, int stored, int year)
	{
		AdServer.Start();
		PreAd.Start(b => { b.ageVerification = true; b.noAgeGateShow = hidden; }, extra: Gate);
		// A year stored under "EVRONIX_TAG" skips the gate and becomes ageVerifYear. With the gate
		// hidden and nothing stored, 1900 is used.
		if (stored > 0) PlayerPrefs.SetInt("EVRONIX_TAG", stored);
		Player.Key(KeyCode.Escape);
		Assert.True(Player.RunUntil(() => PreAd.Scene == 1, 10));
		Assert.Equal(year, PreAd.Globals.ageVerifYear);
	}

	[Theory]
	[InlineData(SystemLanguage.English, "What year were you born in?")]
	[InlineData(SystemLanguage.German, "In welchem Jahr bist du geboren?")]
	[InlineData(SystemLanguage.Spanish, "¿En qué año naciste?")]
	[InlineData(SystemLanguage.Estonian, "Mis aastal sa sündisid?")]
	[InlineData(SystemLanguage.Slovak, "V ktorom roku si sa narodil?")]
	public void AgeText_asks_for_the_birth_year_in_the_device_language(SystemLanguage language, string prompt)
	{
		Text text = null;
		Host.Scene(() => text = new GameObject("Prompt", typeof(Text), typeof(AgeText)).GetComponent<Text>(), new Player.Settings { systemLanguage = language });
		Player.Frame();
		Assert.Equal(prompt, text.text);
	}

	/// <summary>
	/// Both bundles sharing the second label open the same CGI policy; any other bundle opens the
	/// HTML one.
	/// </summary>
	[Theory]
	[InlineData("com.northwind.puzzle", "http://www.northwind.example/cgi-bin/privacy_policy_coppa.pl")]
	[InlineData("ch.northwind.puzzle", "http://www.northwind.example/cgi-bin/privacy_policy_coppa.pl")]
	[InlineData("com.example.app", "http://www.bluepeak.example/privacy_policy_coppa.html")]
	public void PrivacyPolicyButton_opens_the_policy_for_the_bundle(string bundle, string policy)
	{
		PrivacyPolicyButton button = null;
		Host.Scene(() => button = new GameObject("Privacy").AddComponent<PrivacyPolicyButton>(), new Player.Settings { bundleIdentifier = bundle });
		button.OnClick();
		Assert.Equal(new[] { policy }, Player.Opened);
	}
}
