/*
 * Defines named, described settings that each hold one typed value. The value is a custom object
 * with its own IMenuTask editor, a boolean shown as True/False or Enabled/Disabled, an int, free
 * text, or text chosen from a list. All fields are public, and each subclass overrides ToString to
 * give its value as display text.
 */
using System.Collections;

namespace CALRILOR.Public
{
	/// <summary>
	/// Summary description for Setting.
	/// </summary>
	public abstract class Setting
	{
		public string name;
        public string description;

		public Setting(string name, string description)
		{
			this.name = name;
            this.description = description;   
		}
	}

	public class SettingCustom : Setting
	{
		public object value;
		public IMenuTask customEditor;

		public SettingCustom(string name, string description, object value, IMenuTask customEditor) : base(name, description)
		{
			this.value = value;
			this.customEditor = customEditor;
		}

		public override string ToString() 
		{
			// Calls the value's own ToString, so value must not be null.
			return value.ToString();
		}
	}

	public class SettingTrueFalse : Setting
	{
		public bool enabled;

		public SettingTrueFalse(string name, string description, bool enabled) : base(name, description)
		{
			this.enabled = enabled;
		}

		/// <summary>
		/// Uses fixed texts that differ from SettingEnabledDisabled's for the same bool.
		/// </summary>
		public override string ToString() 
		{
			if (enabled)
            {
                return "True";
            }
            else
            {
                return "False";
            }
		}

	}

	public class SettingEnabledDisabled : Setting
	{
		public bool enabled;

		public SettingEnabledDisabled(string name, string description, bool enabled) : base(name, description)
		{
			this.enabled = enabled;
		}

		public override string ToString() 
		{
			if (enabled)
            {
                return "Enabled";
            }
            else
            {
                return "Disabled";
            }
		}

	}

	public class SettingInt : Setting
	{
		public int intValue;

		public SettingInt(string name, string description, int intValue) : base(name, description)
		{
			this.intValue = intValue;
		}

		public override string ToString() 
		{
			return intValue.ToString();
		}
	}

	public class SettingString : Setting
	{
		public string stringValue;

		public SettingString(string name, string description, string stringValue) : base(name, description)
		{
			this.stringValue = stringValue;
		}

		public override string ToString() 
		{
			// stringValue must not be null here.
			return stringValue.ToString();
		}
	}

	public class SettingStringSelect : Setting
	{
		public string stringValue;
		/// <summary>
		/// Neither constructor checks stringValue against this list.
		/// </summary>
		public ArrayList possibleValues;

		public SettingStringSelect(string name, string description, string stringValue, 
            ArrayList possibleValues) : base(name, description)
		{
            this.stringValue = stringValue;
            // Keeps the caller's list itself, so later changes to that list show here.
            this.possibleValues = possibleValues;
		}

        public SettingStringSelect(string name, string description, string stringValue,
            string[] possibleValues) : base(name, description)
        {
            this.stringValue = stringValue;
            // Copies the array's items into a new list owned by this setting.
            this.possibleValues = new ArrayList();
            this.possibleValues.AddRange(possibleValues);
        }

		public override string ToString() 
		{
			return stringValue.ToString();
		}
	}
}
