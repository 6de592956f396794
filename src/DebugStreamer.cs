using System.Collections.Generic;

/// <summary>
/// Collects debug lines, such as QualatraBanner's, for an on-screen log.
/// </summary>
public static class DebugStreamer {

	public static List<string> messages = new List<string>();
}
