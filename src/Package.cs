/*
 * Reads the sync status fields from a SimpleJSON node, leaving each at its default when the node
 * is null or a key check finds null.
 */
using UnityEngine;
using SimpleJSON;

public class Package
{
	public string 		last_sync;
	public int 		 	status;
 	public int 		 	error;
	
	public Package(JSONNode json)
	{
		if(json!=null)
		{
			if(json["last_sync"]!=null)
				last_sync = (string)json["last_sync"];
			
			if(json["status"]!=null)
				status = json["status"].AsInt;
			
			if(json["error"]!=null)
				error = json["error"].AsInt;
		}
	}
}
