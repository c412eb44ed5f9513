/*
 * Draws a paged menu of image buttons on a host control and routes that control's paint and
 * digit-key input to the buttons. The constructor hooks Paint, KeyDown and KeyUp on the control.
 * AddButton creates each ImgButton and subscribes it to this panel's KeyDown and KeyUp events.
 * Show and ShowPage then attach the buttons of the current page through
 * ImgButton.AddEventHandlerManager, passing this panel as the IImgButton that receives
 * ImgButton_Click and ImgButton_Invalidate. Page-load buttons change curpage and re-run ShowPage.
 * Every other click is raised as Click.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRa {
  /// <summary>
  /// Summary description for MenuPanel.
  /// </summary>
  public class MenuPanel : IImgButton,IDisposable {
    #region DECLARES
    /// <summary>
    /// Tasto per il CaricaPagina
    /// </summary>
    public const string TASTO_LOADPAGE = "LOAD_PAGE";
    /// <summary>
    /// Tasto per il Close
    /// </summary>
    public const string TASTO_CLOSE = "CLOSE";

    public delegate void ClickEventHandler(ImgButton btn);
    /// <summary>
    /// Handlers get the page shown when the key was pressed and the raw key code, so digit 5
    /// arrives as 53, not 5.
    /// </summary>
    public delegate void KeyNumEventHandler(int currentPage,Int32 number);
    public delegate void PageChangedEventHandler(int page);

    private ClickEventHandler _ClickEventHandler;
    private PageChangedEventHandler _PageChangedEventHandler;
    private KeyNumEventHandler _KeyDownEventHandler;
    private KeyNumEventHandler _KeyUpEventHandler;

    private bool enabled = true;

    private string[] keybackgrounds;
    private System.Collections.ArrayList imgbuttons;
    private System.Windows.Forms.Control ctl;
    private int width;
    private int height;
    /// <summary>
    /// ShowPage reads prepage to know which buttons to detach, so it must be set to the old page
    /// before curpage changes.
    /// </summary>
    private int curpage;
    private int prepage;
    private Image backgroundImage;
	  #endregion 

    #region EVENTS
    public event ClickEventHandler Click {
      add { _ClickEventHandler += value; }
      remove { _ClickEventHandler -= value; }
    }
    public event PageChangedEventHandler PageChanged {
      add { _PageChangedEventHandler += value; }
      remove { _PageChangedEventHandler -= value; }
    }
    public event KeyNumEventHandler KeyDown {
      add { _KeyDownEventHandler += value; }
      remove { _KeyDownEventHandler -= value; }
    }

    public event KeyNumEventHandler KeyUp {
      add { _KeyUpEventHandler += value; }
      remove { _KeyUpEventHandler -= value; }
    }
    #endregion EVENTS
    #region CONSTRUCTORS

    public MenuPanel(Control ctl, int width, int height, string[] keybackgrounds)  {
      this.ctl = ctl;
      this.width = width;
      this.height = height;
      this.keybackgrounds = keybackgrounds;

      imgbuttons = new ArrayList();

      ctl.Paint += new System.Windows.Forms.PaintEventHandler(this.ctl_Paint);
      ctl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ctl_KeyDown);
      ctl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ctl_KeyUp);

      // The background is chosen once here, while curpage is still 0. Page changes do not reload
      // it.
      if (keybackgrounds.Length> 0)
        backgroundImage = ResourceManager.GetImage(keybackgrounds[curpage]);
    }
    #endregion CONSTRUCTORS
    #region PROPERTIES
    /// <summary>
    /// Indica se il menupad è attivo oppure no
    /// </summary>
    public bool Enabled {
      get {return enabled;}
      set {
        enabled = value;
        // Every button is switched, including those on pages not shown, so a later page change
        // keeps the same enabled state.
        foreach(ImgButton img in imgbuttons) img.Enabled = enabled;
      }
    }
    #endregion PROPERTIES

    #region PRIVATES
    public void AddButton(string key, int pageIdx, string text, string keyimg, int posx, int posy, int page, int pagetoload) {
      AddButton(key,pageIdx,text,"",keyimg,posx,posy,page,pagetoload);
    }

    public void AddButton(string key, int pageIdx, string text, string keyimgup, string keyimgdn, int posx, int posy, int page, int pagetoload) {
      ImgButton imgbtn = new ImgButton(key, 
        pageIdx, 
        text, 
        10, 
        keyimgup,keyimgdn, 
        new Rectangle(posx,posy,width,height), 
        Color.White, 
        page, 
        pagetoload);
      // Buttons subscribe whatever their page, so each digit press reaches buttons on all pages
      // along with the current page number.
      KeyDown += new KeyNumEventHandler(imgbtn.KeyDown);
      KeyUp += new KeyNumEventHandler(imgbtn.KeyUp);
      imgbuttons.Add(imgbtn);
    }
    public void Show() {
      // Both are set to 0 so ShowPage skips the detach loop and only attaches the page 0 buttons.
      prepage = 0;
      curpage = 0;
      this.ShowPage();
    }

    /// <summary>
    /// Detaches the buttons of prepage, attaches those of curpage, raises PageChanged and then
    /// repaints the whole control.
    /// </summary>
    private void ShowPage() {
      //Tolgo i tasti per vecchia pagina
      if (curpage != prepage) {
        for(int ctr = 0; ctr <= imgbuttons.Count-1;ctr++) {
          ImgButton imgbtn = (ImgButton)imgbuttons[ctr];
          if (imgbtn.Page == prepage) ImgButton.RemoveEventHandlerManager(ctl,this,imgbtn);
        }
      }
      //Aggiungo i tasti per nuova pagina
      for(int ctr = 0; ctr <= imgbuttons.Count-1;ctr++) {
        ImgButton imgbtn = (ImgButton)imgbuttons[ctr];
        if (imgbtn.Page == curpage) ImgButton.AddEventHandlerManager(ctl,this,imgbtn);
      }
      if (_PageChangedEventHandler != null) _PageChangedEventHandler(curpage);
      ctl.Invalidate();
    }

    /// <summary>
    /// Restituisce il current page
    /// </summary>
    public int CurrentPage {
      get { return curpage;} 
    }

	#endregion PRIVATES
    #region EVENT HANDLERS

    public void ImgButton_Click(ImgButton btn) {
      switch(btn.Key) {
      // Page-load buttons only switch the page and never reach Click subscribers. The buttons of a
      // disabled panel raise no Click, so they switch no page either.
      case TASTO_LOADPAGE:
        prepage = curpage;
        curpage = btn.PageToLoad;
        this.ShowPage();
        break;
      default:
        if (_ClickEventHandler != null && enabled == true) _ClickEventHandler(btn);
	    break;
      }
    }

    public void ImgButton_Invalidate(ImgButton btn) {
      Rectangle r;
        Rectangle rect = btn.Rect;
      // Button rectangles are kept unscaled. With a ratio of 2, a rect (10,20,40,30) invalidates
      // (20,40,80,60) on the control.
      r = new Rectangle(rect.X * Shared.DisplayScaleRatio,btn.Rect.Y * Shared.DisplayScaleRatio, btn.Rect.Width * Shared.DisplayScaleRatio, btn.Rect.Height * Shared.DisplayScaleRatio);
      ctl.Invalidate(r);
    }

    #endregion EVENT HANDLERS

    #region EVENTS HANDLERS
    private void ctl_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
      if (keybackgrounds.Length > 0 && backgroundImage != null) {
		  e.Graphics.DrawImage(backgroundImage,new Rectangle(0,0,ctl.ClientSize.Width,ctl.ClientSize.Height),new Rectangle(0,0,backgroundImage.Width,backgroundImage.Height),GraphicsUnit.Pixel);
      }
    }

    private void ctl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
      // Only key codes 48 to 57, the main-row digits 0 to 9, are forwarded. Other keys are
      // dropped.
      if (e.KeyValue >= 48 && e.KeyValue <= 57) {
        if (_KeyDownEventHandler != null) _KeyDownEventHandler(curpage,e.KeyValue);
      }
    }

    private void ctl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
      if (e.KeyValue >= 48 && e.KeyValue <= 57) {
        if (_KeyUpEventHandler != null) _KeyUpEventHandler(curpage,e.KeyValue);
      }
    }
    #endregion EVENTS HANDLERS
    #region IDISPOSABLE

    public void Dispose() {
      // Removes from index 0 until the list is empty, detaching each button from the control
      // before dropping it.
      while (imgbuttons.Count > 0) {
        ImgButton imgbtn = (ImgButton)imgbuttons[0];
        ImgButton.RemoveEventHandlerManager(ctl, this, imgbtn);
        imgbuttons.Remove(imgbtn);
      }
    }
    #endregion IDISPOSABLE
  }
}
