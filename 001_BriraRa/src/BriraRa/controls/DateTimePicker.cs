/*
 * Subclasses the WinForms date picker so it shows short dates and accepts DateTime.MinValue
 * through a hidden Value property.
 */
using System;
using System.Windows.Forms;

namespace BriraRa.controls
{
    public class DateTimePicker : System.Windows.Forms.DateTimePicker
    {
        public DateTimePicker()
            : base()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Format = DateTimePickerFormat.Short;
        }

        public new DateTime Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // MinValue is stored as MinDate, so reading Value back then returns MinDate, not
                // MinValue.
                if (value == DateTime.MinValue)
                {
                    base.Value = base.MinDate;
                }
                else
                {
                    base.Value = value;
                }
            }
        }
    }
}
