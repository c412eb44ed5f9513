/*
 * A base form for screens that subclasses customise by overriding the toolbar, data-loading,
 * population, UI and settings hooks. Closing is refused while Shared.CanExit is false. With
 * EnableCache on, a close that has no DialogResult is cancelled, so the instance can be shown
 * again; the FormClosed handlers are still raised. LoadData stores its arguments before calling
 * LoadDataThread. InitUI scales the form and attaches the shared toolbar image list, and each
 * activation resizes the toolbar buttons to that list's image size.
 */
using System;
using System.Drawing;
using System.Reflection.Emit;
using System.Windows.Forms;

namespace BriraRa {
	public class FormStack : Form {
		private const int TB_SETBUTTONSIZE = 0x041F;

		public string saveFunctionName {
			get { return saveFuncName; }
			set { saveFuncName = value; }
		}
		private string saveFuncName = "";
		private FormClose formClosedHandler;
		public event FormClose FormClosed {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { formClosedHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { formClosedHandler -= value; }
		}
		protected object[] args;

		public System.Type ChainFormOnPop;
		public object[] ChainFormParams;

		public bool EnableCache = true;
		public string Name;

		protected override void OnClosing (System.ComponentModel.CancelEventArgs e) {
			if (!Shared.CanExit) {
				e.Cancel = true;
				return;
			}

			if (!EnableCache) {
				// With caching off, the toolbar's image list is detached before the base closing
				// handlers run.
				if (StandardToolBar != null) StandardToolBar.ImageList = null;
			}
			
			base.OnClosing(e);
			// If a handler cancelled the close, the detached image list is put back so the
			// still-open form keeps its icons.
			if (!EnableCache && e.Cancel && StandardToolBar != null) StandardToolBar.ImageList = Shared.ToolbarImageList;
			if (DialogResult == DialogResult.None && !e.Cancel) {
				// The close is cancelled only when caching is on; the handlers below run in both
				// cases.
				if (EnableCache) e.Cancel = true; //noclose
				if (formClosedHandler != null) formClosedHandler();
			}
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
		}

		protected virtual ToolBar StandardToolBar {
			get { return null;}
		}

		public void LoadData(object[] args) {
			// The arguments are stored first so that an overriding LoadDataThread can read them
			// from the protected field.
			this.args = args;
			LoadDataThread();
		}

		public virtual void LoadDataThread() {}

		public virtual void Populate() {}

		public virtual void InitUI() {
			this.Scale(Shared.DisplayScaleFactor);

			if (StandardToolBar != null) {
				StandardToolBar.ImageList = Shared.ToolbarImageList;
			}
		}

		public virtual void OnPop() {}

		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			SaveFormSettings();
		}		

		protected override void OnActivated(EventArgs e) {
			base.OnActivated(e);
			if( StandardToolBar != null ) {
				// Packs the image list's width and height into lParam so the toolbar buttons match
				// the image size.
				Shared.NativeMethods.SendMessage(	StandardToolBar.Handle, 
													TB_SETBUTTONSIZE, 
													0, 
													Shared.NativeMethods.MakeLParam(	StandardToolBar.ImageList.ImageSize.Width,
																						StandardToolBar.ImageList.ImageSize.Height));
			}
		}

		protected virtual void LoadFormSettings() {}

		protected virtual void SaveFormSettings() {}

		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// FormStack
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Name = "FormStack";
			this.ResumeLayout(false);

		}
	}
}
