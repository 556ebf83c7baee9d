/*
 * Plain record of one chat message's sender, text and mine flag.
 */
using UnityEngine;

public class ChatEntry{
	public string sender = string.Empty;
	public string text = string.Empty;
	public bool mine = true;
}
