/*
 * Debug behaviour: at start it logs the application identifier and the device ID, and it draws two
 * buttons that log two ways of splitting bracketed name:number strings.
 */
using UnityEngine;

public class Test : MonoBehaviour 
{
	protected void Start()
	{
		Debug.Log("Application.identifier:" + Application.identifier);
		Debug.Log("SystemInfo.deviceUniqueIdentifier" + SystemInfo.deviceUniqueIdentifier);
	}
	
	protected void OnGUI()
	{
		if(GUILayout.Button("Translate"))
		{
			string str = "[car:1000][gold:500]";
			// For "[car:1000][gold:500]" this logs count=2, then each token at index 0 and index
			// 10, both with length 10.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\[[a-z]+:\d+\]");
			System.Text.RegularExpressions.MatchCollection matcheds = regex.Matches(str);
			Debug.Log("count=" + matcheds.Count);
			foreach (System.Text.RegularExpressions.Match match in matcheds) 
			{
				Debug.Log(match.Value);
				Debug.Log("index=" + match.Index + " length=" + match.Length);
			}
		}
		
		if(GUILayout.Button("Regex"))
		{
			string str = "[10085:1000][10086:500]";
			// The steps give "[10085:1000,10086:500]", then "10085:1000,10086:500", then two
			// entries after the split.
			str = str.Replace("][", ",");
			Debug.Log(str);
			str = str.Trim(new char[]{'['});
			str = str.Trim(new char[]{']'});
			Debug.Log(str);
			
			string[] strs = str.Split(new char[]{','});
			Debug.Log("count=" + strs.Length);
			foreach (string var in strs) 
			{
				Debug.Log(var);
			}
		}
	}
}
