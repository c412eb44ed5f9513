/*
 * Keeps a stack of FormStack windows above a first form that Run passes to Application.Run.
 * Preload either creates a form by type through Activator or reuses one cached by type name, then
 * loads and populates it with the given arguments; Push and PushForm put it on the stack. Only the
 * top form carries the "Business Mobile" caption. Pop hides cached forms and closes the others,
 * then either pushes the form type the popped form asked to chain to or shows the new top. Stop
 * disposes the cached and stacked forms and ends the message loop.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BriraRa
{
    public class FormsStack : Stack
    {
        private Form firstForm;
        /// <summary>
        /// Forms kept for reuse, keyed by type Name. A cached form is hidden on Pop rather than
        /// closed, and Preload hands it out again.
        /// </summary>
        private Hashtable cache = new Hashtable();

        public FormsStack()
        {
        }

        /// <summary>
        /// Sets the first form's caption and blocks in Application.Run until the message loop ends,
        /// so this must be the entry call. Pushed forms sit above this form, which ShowLast brings
        /// back when the stack empties.
        /// </summary>
        public void Run(Form firstForm)
        {
            this.firstForm = firstForm;
            firstForm.Text = "Business Mobile";
            Application.Run(firstForm);
        }

        private void CloseAllForms()
        {
            ClearCache();

            foreach (FormStack form in this)
            {
                form.Dispose();
            }
        }

        public void Stop()
        {
            CloseAllForms();
            // Ends the message loop without closing the first form again: on the desktop
            // Application.Exit would raise its Closing, and frmMain would ask once more.
            Application.ExitThread();
        }

        /// <summary>
        /// Disposes every cached form, empties the cache and resets Shared.ToolbarImageList.
        /// </summary>
        public void ClearCache()
        {
            foreach (FormStack frm in cache.Values)
            {
                frm.Dispose();
            }
            cache.Clear();
            Shared.ToolbarImageList = null;
        }

        public Hashtable Cache
        {
            get
            {
                return cache;
            }
        }

        new private void Push(FormStack form)
        {
            try
            {
                SetCaption(form);
                form.Visible = true;
                base.Push(form);
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// Creates or reuses the form, gives it the caption, shows it and pushes it. After
        /// reporting an error it returns null.
        /// </summary>
        public FormStack Push(Type formType, params object[] args)
        {
            try
            {
                FormStack form = Preload(formType, args);
                Push(form);
                return form;
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
                return null;
            }
        }

        /// <summary>
        /// Works like Push but does not set Visible, so the caller decides when the form appears.
        /// If an error occurs after Preload, the loaded form is returned even though it was not
        /// pushed.
        /// </summary>
        public FormStack PushForm(Type formType, params object[] args)
        {
            FormStack form = null;
            try
            {
                form = Preload(formType, args);
                SetCaption(form);
                base.Push(form);
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
            return form;
        }

        public FormStack Preload(Type formType, object[] args)
        {
            FormStack form;
            bool alreadyLoaded = false;
            bool notCached = false;
            // A new instance is made when nothing is cached, when the type is not cached, or when
            // an instance of the type is already on the stack. Because of short-circuit
            // evaluation, notCached is assigned only by that last test.
            if (cache.Count == 0
                || !cache.ContainsKey(formType.Name)
                || (notCached = StackContains(formType.Name)))
            {
                try
                {
                    form = (FormStack)System.Activator.CreateInstance(formType);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // A second instance of a type already on the stack is never cached, so it is
                // closed on Pop and the cache never gets a duplicate key.
                if (notCached) form.EnableCache = false;
                if (form.EnableCache) cache.Add(formType.Name, form);
            }
            else
            {
                form = (FormStack)cache[formType.Name];
                alreadyLoaded = true;
            }

            // LoadData and Populate run on every call. The FormClosed handler and InitUI are
            // applied only to a new instance, so a reused form is not subscribed twice.
            form.LoadData(args);
            if (!alreadyLoaded)
            {
                form.FormClosed += new FormClose(form_FormClosed);
                form.InitUI();
            }
            form.Populate();
            form.MinimizeBox = false;
            form.ControlBox = false;
            return form;
        }

        public void ShowLast()
        {
            if (Count == 0)
            {
                if (firstForm != null)
                {
                    firstForm.Text = "Business Mobile";
                    firstForm.Visible = true;
                    firstForm.BringToFront();
                    firstForm.Activate();
                }
            }
            else
            {
                FormStack form = (FormStack)base.Peek();
                form.Text = "Business Mobile";
                form.Visible = true;
                form.BringToFront();
                form.Activate();
            }
        }

        public void Pop(bool chainUp)
        {
            Pop();
        }

        /// <summary>
        /// Takes the chain request off the top form and clears it there, so a cached form reused
        /// later does not chain again.
        /// </summary>
        new public void Pop()
        {
            Type chainFormType = null;
            object[] chainFormParams = null;
            if (Count > 0)
            {
                FormStack form = (FormStack)base.Peek();
                chainFormType = form.ChainFormOnPop;
                chainFormParams = form.ChainFormParams;
                form.ChainFormOnPop = null;
                form.ChainFormParams = null;
                if (form.EnableCache)
                {
                    form.Text = "";
                    form.Hide();
                    form.OnPop();
                }
                else
                {
                    // The FormClosed handler is detached first, so Close does not call Pop again.
                    form.OnPop();
                    form.FormClosed -= new FormClose(form_FormClosed);
                    form.Close();
                }
                form = null;
                base.Pop();
            }
            // A chained form is pushed instead of showing the form below. Otherwise ShowLast
            // brings forward the new top, or the first form.
            if (chainFormType != null)
            {
                Push(chainFormType, chainFormParams);
                chainFormType = null;
                chainFormParams = null;
            }
            else
                ShowLast();
        }

        /// <summary>
        /// Handles FormClosed for forms set up in Preload by popping the top of the stack.
        /// </summary>
        private void form_FormClosed()
        {
            Pop();
        }

        /// <summary>
        /// Called before base.Push, so Peek still returns the form below. That form's caption is
        /// cleared so only the newest form shows it.
        /// </summary>
        private void SetCaption(System.Windows.Forms.Form form)
        {
            if (base.Count == 0)
            {
                if (firstForm != null)
                    firstForm.Text = string.Empty;
            }
            else
            {
                FormStack prevForm = (FormStack)base.Peek();
                prevForm.Text = string.Empty;
            }
            form.Text = "Business Mobile";
        }

        /// <summary>
        /// Compares the runtime type Name of each stacked form with formName and stops at the first
        /// match.
        /// </summary>
        public bool StackContains(string formName)
        {
            bool contains = false;
            IEnumerator enumer = GetEnumerator();

            while (enumer.MoveNext())
            {
                string name = enumer.Current.GetType().Name;
                if (name.CompareTo(formName) == 0)
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }
    }
}
