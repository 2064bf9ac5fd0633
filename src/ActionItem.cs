using System;

namespace SqlMyTunesiTunes
{
	/// <summary>
	/// One stored procedure in a source's list of actions. It defaults to unselected.
	/// </summary>
	public class ActionItem
	{
		public ActionTypeEnum Type;
		public string StoredProcedureName;
		public bool Selected = false;
	}
}
