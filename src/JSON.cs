using UnityEngine;
using System.Collections; 
using System.Collections.Generic; 

public class JSON : MonoBehaviour
{
	/// <summary>
	/// This is a lightweight parser. Every value is stored as a string, there are no escapes or
	/// number types, whitespace outside quotes is skipped, and the first and last characters of
	/// the input are skipped as the outer braces.
	/// </summary>
	public static Hashtable ParseJSON(string json)  
	{ 
		Hashtable rNode = new Hashtable();
		ArrayList oStack = new ArrayList();					// Stack of containers that we've recursed into
		ArrayList rStack = new ArrayList();					// Current array container
		char     jsonQuote = '\"';							// Character for JSON quote
		bool     bInQuote = false;							// True if we're inside a quoted string literal
		bool     bValue = false;							// True if we just exitied a quoted string literal
		string   sValue = "";								// Last value
		string   sName = "";								// Name for next value
		bool		inArray = false;

		// Parse the JSON
		for (int i = 1; i < json.Length - 1; ++i) {
			// Process this character
			char c = json[i];
			
			// Handle quote
			if (c == jsonQuote) {
				if (bInQuote) {
					// This is the closing quote character
					bInQuote = false;
					bValue = true;
				} else {
					// This is the opening quote character
					bInQuote = true;
					sValue = "";
				}
				continue;
			}
			
			// Inside a quoted string?
			if (bInQuote) {
				sValue += c;
				continue;
			}
			
			// Open container
			if (c == '{') {
				// In an array, a new object is appended to rStack instead of being named.
				if( inArray )
				{
					rNode = new Hashtable();
					rStack.Add(rNode);
					oStack.Add(rStack);
					inArray = false;
				}
				else
				{
					rNode[sName] = new Hashtable();
					oStack.Add(rNode);
					rNode = (Hashtable) rNode[sName];
					sName = "";
				}
				continue;
			}
			if (c == '[') {
				if (inArray)
				{
					rStack.Add(new ArrayList());
					oStack.Add(rStack);
					rStack = (ArrayList)rStack[rStack.Count - 1];
				}
				else
				{
					rStack = new ArrayList();
					oStack.Add(rNode);
					rNode[sName] = rStack;
					sName = "";
				}
				inArray = true;
				continue;
			}

			// Close container
			if (c == ']' || c == '}') {
				// Save value
				if (bValue || sValue != "") {
					if (inArray) {
						rStack.Add( sValue);
					} else {
						rNode[sName] = sValue;
						sName = "";
					}
					bValue = false;
					sValue = "";
				}

				// Close current container by popping the stack and making that the current node
				object oNode = oStack[oStack.Count - 1];
				oStack.RemoveAt(oStack.Count - 1);
				if (oNode is Hashtable) {
					rNode = (Hashtable) oNode;
					inArray = false;
				} else {
					rStack = (ArrayList) oNode;
					inArray = true;
				}
				continue;
			}

			// Name/Value separator?
			if (c == ':') {
				sName = sValue;
				bValue = false;
				sValue = "";
				continue;
			}
			
			// Container separator?
			if (c == ',') {
				// Save value
				if (bValue || sValue != "") {
					if (inArray) {
						rStack.Add( sValue);
					} else {
						rNode[sName] = sValue;
						sName = "";
					}
					bValue = false;
					sValue = "";
				}
				continue;
			}

			// Whitespace between tokens is not part of a value
			if (char.IsWhiteSpace(c)) {
				continue;
			}

			// Append character to value
			sValue += c;
		}
		// Save compleating
		if (bValue || sValue != "") {
			if (inArray) {
				rStack.Add( sValue);
			} else {
				rNode[sName] = sValue;
				sName = "";
			}
			bValue = false;
		}
		return rNode;
	} 
}
