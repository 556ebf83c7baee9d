/*
 * Array list type that XMLNode path lookups cast list values to.
 */
using System.Collections;

public class XMLNodeList: ArrayList { 

	public XMLNodeList()
		: base() {}
}
