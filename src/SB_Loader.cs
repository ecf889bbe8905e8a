/*
 * Shows the config XML's loading text on the child "loadingtxt" field, reading it again on each
 * start and enable and writing it back every frame.
 */
using UnityEngine;
using ValnoNor.Utils;

public class SB_Loader : MonoBehaviour 
{
	private SB_TextField _text;
	private string _loadingMsg;
	
	private void Start () 
	{
		SetText();
	}
	
	private void OnEnable()
	{
		SetText();
	}
	
	private void SetText()
	{
		_loadingMsg = SB_Utils.GetNodeValueFromConfigXML("config/copy/loading/text", "wait", "id");
		_text = transform.Find("loadingtxt").GetComponent<SB_TextField>();
		_text.text = _loadingMsg;
	}
	
	private void Update ()
	{
		_text.text = _loadingMsg;
	}
	
	protected void OnDestroy ()
	{
		_text = null;
	}
}
