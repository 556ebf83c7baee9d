/*
 * Looks values up in a tree of XMLNode tables and XMLNodeList lists by a path whose steps are
 * separated by '>'; the three public getters cast the result of one shared walk.
 */
using System.Collections;
using UnityEngine;

public class XMLNode: Hashtable { 

	public XMLNode()
		: base() {}

	//(rope mode! not tested, technical too complex)
	public XMLNodeList GetNodeList( string path )
	{
		return (XMLNodeList) GetObject( path );
	}
	
	public XMLNode GetNode( string path )
	{
		return (XMLNode) GetObject( path );
	}

	public string GetValue( string path )
	{
		return GetObject( path ) as string;
	}

	private object GetObject( string path )
	{
		// E.g. "items>2>name": "items" gives a list, "2" is parsed as an index into it, and "name"
		// is looked up in that element.
		string[] nodes = path.Split( '>' );
		XMLNode oNode = this;
		XMLNodeList oNodeList = null;
		bool isList = false;

		object o;
		for (int i = 0; i < nodes.Length; ++i) {
			if (isList) {
				o = oNode = (XMLNode) oNodeList[ int.Parse(nodes[i]) ];
				isList = false;
			} else {
				o = oNode[ nodes[i] ];
				if (o is ArrayList) {
					oNodeList = (XMLNodeList) o;
					isList = true;
				} else {
					// A non-list value reached before the last step is logged with the path walked
					// so far and returned as is.
					if (i != nodes.Length - 1) {
						string sBuf = string.Empty;
						for ( int j = 0; j <= i ; ++j) 
							sBuf += ">" + nodes[j];
						Debug.Log ("xml path search truncated. Wanted: " + path + " got: " + sBuf );
					}
					return o;
				}
			}
		}
		
		// A path ending on a list returns the list; GetValue returns null for a non-string result
		// because it uses as.
		if (isList)
			 return oNodeList;
		return oNode;
	}
}
