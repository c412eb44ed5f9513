/*
 * Builds option keys for configuration display. Each OptionKeyObject keeps a caption and a
 * description that gains one line per allowed value. OptionKeyObjectValues renders a value as
 * "code = text" and marks the default with (*). The Msg subclass prebuilds the three-level values
 * 0/1/2, and the Bool subclass prebuilds the on/off values 0/1; both flag the value that matches
 * the default they are given.
 */
using System;

namespace LorleTec.Core.Config {
	public class OptionKeyObject : IComparable<OptionKeyObject>{
		public string Caption = "";
		private string description = "";
		public string Description {
			get { return this.description;}
		}
		public OptionKeyObject(string caption, string description, params OptionKeyObjectValues[] values) {
			this.Caption = caption;
			this.description = description;
			// A colon is added only when there is both a base text and at least one value, e.g.
			// "Check" plus one value gives "Check:\n\r  0 = Disabilita (*) ".
			if (this.description != "" && values.Length > 0) this.description += ":";
			foreach (OptionKeyObjectValues o in values) {
				this.description += "\n\r" + o.Description;
			}
		}
		public OptionKeyObject(string caption, params OptionKeyObjectValues[] values) : this(caption, "", values) { }
		public int CompareTo(OptionKeyObject other) {
			// The comparison is reversed (other against this), so sorting a list of keys puts
			// captions in descending order.
			return (other.Caption.CompareTo(this.Caption));
		}
	}

	public class OptionKeyObjectMsg : OptionKeyObject {
		public OptionKeyObjectMsg(string caption, string description, OptionGlobal.OpzGenericCheck defaultValue) 
			: base(caption, description, 
					new OptionKeyObjectValues("0", "Disabilita", defaultValue == OptionGlobal.OpzGenericCheck.Nessuno),
					new OptionKeyObjectValues("1", "Avverti", defaultValue == OptionGlobal.OpzGenericCheck.Avverti),
					new OptionKeyObjectValues("2", "Blocca", defaultValue == OptionGlobal.OpzGenericCheck.Blocca)) 
		{}

		public OptionKeyObjectMsg(string caption, string description) : this (caption, description, OptionGlobal.OpzGenericCheck.Nessuno) { }
		/// <summary>
		/// With no default given, Nessuno is used, so value "0" is the one marked.
		/// </summary>
		public OptionKeyObjectMsg(string caption) : this(caption, "", OptionGlobal.OpzGenericCheck.Nessuno) { }
	};

	public class OptionKeyObjectBool : OptionKeyObject {
		public OptionKeyObjectBool(string caption, string description, bool defAbilita) : base(caption, description, 
			new OptionKeyObjectValues("0", "Disabilita", !defAbilita),
			new OptionKeyObjectValues("1", "Abilita", defAbilita)){ }

		/// <summary>
		/// The default is false, so "0 = Disabilita" carries the (*) mark.
		/// </summary>
		public OptionKeyObjectBool(string caption, string description) : this(caption, description, false) { }
		public OptionKeyObjectBool(string caption) : this(caption, "") { }
		public OptionKeyObjectBool(string caption, bool defAbilita) : this(caption, "", defAbilita) { }
	}



	public class OptionKeyObjectValues {
		public string cod = "";
		private string des = "";
		public bool defValue = false;
		public OptionKeyObjectValues(string cod, string des, bool defValue) {
			this.cod = cod;
			this.des = des;
			this.defValue = defValue;
		}

		public OptionKeyObjectValues(string cod, string des) : this(cod, des, false) { }		

		public string Description {
			get {
				// For cod "1", des "Abilita" and defValue true, this yields "  1 = Abilita (*) ",
				// with two leading spaces.
				return string.Format("  {0} = {1}{2}", this.cod, this.des, (this.defValue ? " (*) " : ""));
			}
		}
	}
}
