namespace BriraRa{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// This form handles a Form Stack
	/// </summary>
	public class FormStack : Form{

 private FormClose r;
 private string saveFuncName="";

 	public new string Name;

 /// <summary>
 	/// Event raised from child form
 	/// </summary>
	public event FormClose FormClosed{
  		add{r+=value;}
  		remove{r-=value;}
 	}

 /// <summary>
 	/// Name of custom save function for this form
 	/// </summary>
 	public string saveFunctionName{
		get{return saveFuncName;}
		set{saveFuncName=value;}
	}

 	public System.Type ChainFormOnPop;
	public object[]   ChainFormParams;

	#region Methods

	/// <summary>
	/// Closing the form
	/// </summary>
	/// <param name="e">Cancel the closing</param>
	protected override void OnClosing(CancelEventArgs e){
		// Blocca chiusura se sistema in uso
		if (!Shared.CanExit){
			// While Shared.CanExit is false every close is refused, including cached or dialog
			// closes, and the toolbar keeps its image list.
			e.Cancel = true;
			return;
		}
		
		// fix a bug, perchè la distruzioen dell'imagelist scombina tutto quando si richiama 
		// (stretto legame) la singola form
		if((!EnableCache) && (StandardToolBar != null))
		{
			// Without a cache the form is disposed on close, so the toolbar drops its link to the
			// shared image list first and the shared list is not destroyed with this form.
			StandardToolBar.ImageList = null;
		}
		
		base.OnClosing(e);
		if((!EnableCache) && (StandardToolBar != null) && e.Cancel)
			StandardToolBar.ImageList = Shared.ToolbarImageList;

		// A form closed with a dialog result is treated as a modal dialog: it is never kept cached
		// and listeners are not notified.
		if(DialogResult != DialogResult.None)
			return;

		if (!e.Cancel){
			// With caching on, a user close is turned into a cancel so the same instance can be
			// shown again; listeners are still notified.
			if (EnableCache)
				e.Cancel = true;
			if (r != null)
				r();
		}
	}

	/// <summary>
	/// Load form
	/// </summary>
	/// <param name="e">Event args</param>
	protected override void OnLoad(EventArgs e) {
		base.OnLoad(e);
	}

	/// <summary>
	/// Standard toolbar of the form
	/// </summary>
	protected virtual ToolBar StandardToolBar{
		get{return null;}
	}

	/// <summary>
	/// Load data for applicazione
	/// </summary>
	/// <param name="args">Arguments</param>
	public void LoadData(object[] args){
		// Arguments are stored before the load runs so that LoadDataThread overrides can read
		// them.
		this.args=args;
		LoadDataThread();
	}

	/// <summary>
	/// Load data for application thread
	/// </summary>
	public virtual void LoadDataThread(){}

	/// <summary>
	/// Populate application elements with data
	/// </summary>
	public virtual void Populate(){}

	/// <summary>
	/// Init User Interface of the form
	/// </summary>
	public virtual void InitUI(){
		Scale(Shared.DisplayScaleFactor);
		// on the device every form stands at the screen's top-left
		StartPosition = FormStartPosition.Manual;
		Location = new Point(0, 0);
		if (StandardToolBar != null) {
			StandardToolBar.ImageList = Shared.ToolbarImageList;
			// on the device the toolbar stands in the menu bar below the client area, which the
			// form's controls fill: here it goes below them
			StandardToolBar.Dock = DockStyle.Bottom;
			ClientSize = new Size(ClientSize.Width, ClientSize.Height + StandardToolBar.Height);
		}
		LoadFormSettings();
	}

	/// <summary>
	/// This method is called when drop to the stack
	/// </summary>
	public virtual void OnPop(){}

	/// <summary>
	/// This method is called when the form has been closed.
	/// </summary>
	/// <param name="e">Event Args</param>
	protected override void OnClosed(EventArgs e) {
		base.OnClosed(e);
		SaveFormSettings();		
	}

	/// <summary>
	/// Form Activated
	/// </summary>
	/// <param name="e">Event Args</param>
	protected override void OnActivated(EventArgs e){

	base.OnActivated(e);
	if (StandardToolBar != null) {
		// TB_SETBUTTONSIZE is sent with the image list's width and height packed into lParam. This
		// throws if a toolbar is returned without an ImageList.
		Shared.NativeMethods.SendMessage(StandardToolBar.Handle, Shared.NativeMethods.TB_SETBUTTONSIZE, 0, Shared.NativeMethods.MakeLParam(StandardToolBar.ImageList.ImageSize.Width,StandardToolBar.ImageList.ImageSize.Height));
		}
	}

	/// <summary>
	/// Load form settings
	/// </summary>
	protected virtual void LoadFormSettings(){} 
	
	/// <summary>
	/// Save form settings
	/// </summary>
	protected virtual void SaveFormSettings(){}
	
	#endregion

	#region Form Designer Code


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
	#endregion

	public bool EnableCache = true;
 	protected object[] args;
 }
}
