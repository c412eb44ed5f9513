/*
 * Short-format date picker whose Value setter maps DateTime.MinValue to MinDate.
 */
using System;
using System.Windows.Forms;

namespace BriraRa.controls
{
	public class DateTimePicker : System.Windows.Forms.DateTimePicker
	{
		public DateTimePicker()
		{
			InitializeComponent();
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
				// MinValue lies below MinDate, which the base control would reject.
				if (value == DateTime.MinValue)
				{
					base.Value = base.MinDate;
					return;
				}

				base.Value = value;
			}
		}
	}
}
