using UnityEngine;

/// <summary>
/// Inspector help holder; MsgType has no effect in this class.
/// </summary>
public class CFX_InspectorHelp: MonoBehaviour {

	// Use this for setting the script locked/unlocked to edit in inspector.
	public bool Locked = false;

	// Use this for information associated with the script.
	public string Title;
	public string HelpText;
	public int MsgType = 0;

	//若你需要解锁Inspector限制编辑，引用菜单中对应选项下的函数.
	[ContextMenu("Unlock editing")]
	void Unlock () { Locked = false; }
		
}
