/*
 * Static helpers for platform checks, data file paths and money formatting.
 */
using UnityEngine;

public class Utils : MonoBehaviour
{
	public static bool IsWebPlayer()
	{
		return Application.platform == RuntimePlatform.OSXWebPlayer ||
			Application.platform == RuntimePlatform.WindowsWebPlayer;
	}
	
	public static bool IsEditor()
	{
		return Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.WindowsEditor;
	}
	
	public static string GetDataPath(string relPath)
	{
		if(IsWebPlayer()) {
			return Application.dataPath + "/" + relPath;
		} else {
			// Outside the web player, paths are file URLs resolved from the folder above the data
			// folder.
			return "file://" + Application.dataPath + "/../" + relPath;
		}
	}

    public static string MoneyToString(int money)
    {
        // Uses the culture set by Language, so currency shows no decimals once it is set.
        return string.Format(Language.cultureInfo, "{0:C}", money);
    }
}
