/*
 * Builds the display text for a configuration option: a caption plus a description that lists each
 * allowed code with its label, one per line, with the default marked "(*)". The base class appends
 * the values in the order given. The Msg and Bool subclasses pass fixed code sets 0/1/2 and 0/1,
 * flagging the value that matches the chosen default.
 */
using System;

namespace LorleTec.Core.Config
{
    public class OptionKeyObject : IComparable<OptionKeyObject>
    {
        public string Caption = "";
        private string description = "";

        public OptionKeyObject(string caption, string description, params OptionKeyObjectValues[] values)
        {
            this.Caption = caption;
            this.description = description;
            // The colon is added only after a non-empty description that has values; with an empty
            // description the text starts straight with the first "\n\r" line.
            if (this.description != "" && values.Length > 0) this.description += ":";
            foreach (OptionKeyObjectValues tmp in values)
            {
                // Example: OptionKeyObjectBool("X","Desc",true) yields "Desc:\n\r  0 =
                // Disabilita\n\r  1 = Abilita (*) ".
                this.description += "\n\r" + tmp.Description;
            }
        }

        public OptionKeyObject(string caption, params OptionKeyObjectValues[] values)
            :this(caption,"",values)
        {
        }

        public string Description
        {
           get { return this.description; }
        }

        #region IComparable<OptionKeyObject> Members

        public int CompareTo(OptionKeyObject other)
        {
            // The operands are reversed, so sorting orders captions in descending order; a null
            // other throws.
            return other.Caption.CompareTo(this.Caption);
        }

        #endregion
    }

    public class OptionKeyObjectMsg : OptionKeyObject
    {
        /// <summary>
        /// Each value's flag is true only when defaultValue equals that value's enum member, so at
        /// most one of the three is marked.
        /// </summary>
        public OptionKeyObjectMsg(string caption,string description,OptionGlobal.OpzGenericCheck defaultValue)
            : base(caption,description,
            new OptionKeyObjectValues("0", "Disabilita", defaultValue == OptionGlobal.OpzGenericCheck.Nessuno),
            new OptionKeyObjectValues("1", "Avverti", defaultValue == OptionGlobal.OpzGenericCheck.Avverti),
            new OptionKeyObjectValues("2", "Blocca" , defaultValue == OptionGlobal.OpzGenericCheck.Blocca))
	{
	}

        public OptionKeyObjectMsg(string caption, string description)
            : this(caption, description, OptionGlobal.OpzGenericCheck.Nessuno)
        {
        }

        public OptionKeyObjectMsg(string caption)
            : this(caption, "", OptionGlobal.OpzGenericCheck.Nessuno)
        {
        }
    }

    public class OptionKeyObjectBool : OptionKeyObject
    {
        public OptionKeyObjectBool(string caption, string description,bool defAbilita)
            : base(caption,description,
            new OptionKeyObjectValues("0","Disabilita",defAbilita==false),
            new OptionKeyObjectValues("1","Abilita",defAbilita==true))
        {
        }

        public OptionKeyObjectBool(string caption, string description)
            : this(caption, description, false)
        {
        }

        public OptionKeyObjectBool(string caption)
            : this(caption,"") 
        {
        }

        public OptionKeyObjectBool(string caption,bool defAbilita)
            : this(caption, "", defAbilita)
        {
        }
    }

    public class OptionKeyObjectValues
    {
        public string cod="";
        private string des = "";
        public bool defValue=false;

        public OptionKeyObjectValues(string cod, string des,bool defValue)
        {
            this.cod = cod;
            this.des = des;
            this.defValue = defValue;
        }
        public OptionKeyObjectValues(string cod, string des)
            : this(cod,des,false)
        {
        }

        public string Description
        {
            // Two leading spaces indent each listed value, and the default marker carries a
            // trailing space.
            get { return "  "+cod+" = "+des + (defValue ? " (*) " : ""); }
        }
    }
}
