/*
 * Holds optional user fields. AddToJSON writes only the non-null ones into a request dictionary,
 * so unset fields are left out instead of being sent as null.
 */
using System.Collections.Generic;

public class VSUserDetails {

	public VSUserDetails() {}

	public string Name = null;
	public string Email = null;
	public string UserUniq = null;
	public ulong? UserId = null;

	public void AddToJSON(Dictionary<string, object> jsonDict)
	{
		if (Name != null)
		{
			jsonDict["Name"] = Name;
		}
		if (UserUniq != null)
		{
			jsonDict["UserUniq"] = UserUniq;
		}
		if (UserId != null)
		{
			jsonDict["UserId"] = UserId;
		}
		if (Email != null)
		{
			jsonDict["Email"] = Email;
		}
	}
}
