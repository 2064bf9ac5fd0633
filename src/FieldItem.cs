/*
 * Holds one column choice: its name, SQL type, mapped track field, selection, nullability and
 * length.
 */
using System;

namespace SqlMyTunesiTunes 
{
	internal class FieldItem
	{
		public string Name;
		public FieldTypeEnum Type;
		public bool Selected = false;
		public FieldEnum Field;
		public bool AllowNULL = true;
		public int Length = 1;
	}
}
