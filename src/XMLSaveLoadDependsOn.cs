/*
 * Attribute that holds the list of types passed where it is applied.
 */
using System;

public class XMLSaveLoadDependsOn: Attribute {
	public Type[] Types;

	public XMLSaveLoadDependsOn(params Type[] types) {
		Types = types;
	}
}
