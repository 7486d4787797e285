using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;

using Aurora.Services;
using Aurora.Tools.Utility;

namespace Aurora.Designer
{
	public partial class NewDocumentWizard : System.Windows.Window
	{
		//Our list of wizard canvases
		internal List<WizardCanvas> WizardList = new List<WizardCanvas>();

		//The current wizard position
		int _currentWizardPosition = 0;

        //Editor registration service
        EditorRegistrationService _EditorRegistrationService = null;

        //Aurora designer
        public Interfaces.IAuroraDesigner AuroraDesigner = null;

		//Document info
		internal NewDocumentInformation DocumentInformation = new NewDocumentInformation();

		/// <summary>
		/// Setting the position re-initializes that step each time it is shown and swaps it into
		/// the scroll area; the index must be within WizardList.
		/// </summary>
		internal int CurrentWizardPosition
		{
			get
			{
				return _currentWizardPosition;
			}
			set
			{
				_currentWizardPosition = value;

				//Initialize the next wizard for that position
				WizardCanvas currentWizardCanvas = this.WizardList[_currentWizardPosition];
				currentWizardCanvas.Initialize(this);

				//Set the content
				this.ScrollWindow.Content = currentWizardCanvas.Canvas;
			}
		}

        public EditorRegistrationService EditorRegistrationService
        {
            set
            {
                _EditorRegistrationService = value;
            }
        }

		public NewDocumentWizard(ResourceDictionary resources)
		{
			InitializeComponent();

			this.Resources = resources;
            if (this.Resources != null)
            {
                // A Window style in the supplied resources is applied by type key, since this
                // window is not restyled automatically.
                Object resource = this.Resources[typeof(System.Windows.Window)];
                if (resource != null)
                {
                    this.Style = resource as Style;
                }
            }

		}

		//Window size finished loading
		void WindowLoaded(object sender, EventArgs e)
		{
			//First wizard window - add it in code here
			WizSelectDocument newWizard = new WizSelectDocument();
			// The first step is initialized here and again by the CurrentWizardPosition setter
			// just below.
			newWizard.Initialize(this);
			this.WizardList.Add(newWizard);
			this.CurrentWizardPosition = 0;

			//Hookup events
			this.btnOK.Click += new RoutedEventHandler(btnOk_Click);
			this.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
			this.btnNext.Click += new RoutedEventHandler(btnNext_Click);
			this.btnPrevious.Click += new RoutedEventHandler(btnPrevious_Click);

			//Set buttons
			this.btnPrevious.IsEnabled = false;
			// Next and OK start disabled; the steps must enable them through UpdateButtons or
			// directly.
			this.btnNext.IsEnabled = false;
			this.btnOK.IsEnabled = false;
		}

		//Add to the list of wizards
		internal void AddToWizardList(WizardCanvas wizCanvas)
		{
			this.WizardList.Add(wizCanvas);
			// Appended steps are initialized on add and again whenever navigated to.
			wizCanvas.Initialize(this);
		}

		//Update the buttons on the window
		internal void UpdateButtons()
		{
			//Enable prev button
			if (this.CurrentWizardPosition == 0)
			{
				this.btnPrevious.IsEnabled = false;
			}
			else
			{
				this.btnPrevious.IsEnabled = true;
			}

			//Enable next button
			if (this.CurrentWizardPosition == this.WizardList.Count - 1)
			{
				this.btnNext.IsEnabled = false;
			}
			else
			{
				this.btnNext.IsEnabled = true;
			}
		}
		#region buttonHandlers

		//Progress to the next item in the list
		void btnNext_Click(object sender, RoutedEventArgs e)
		{
			// The check allows a position equal to Count, which the setter would index out of
			// range; UpdateButtons disabling Next on the last step is what prevents reaching it.
			if (this.CurrentWizardPosition < this.WizardList.Count) this.CurrentWizardPosition++;
			this.UpdateButtons();
		}

		//Go back in the list
		void btnPrevious_Click(object sender, RoutedEventArgs e)
		{
			if (this.CurrentWizardPosition > 0) this.CurrentWizardPosition--;
			this.UpdateButtons();
		}

		//OK button, update document if switching to new document type
		void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// DialogResult is true even if adding the base element fails below.
			this.DialogResult = true;

			try
			{
				//Add child
				if (this.DocumentInformation.RootElement != null && this.DocumentInformation.BaseElement != null)
				{
					// A root element that is not IAddChild gives a null here, and the resulting
					// exception is shown by the catch.
					System.Windows.Markup.IAddChild addChild = this.DocumentInformation.RootElement as System.Windows.Markup.IAddChild;
					addChild.AddChild(this.DocumentInformation.BaseElement);
				}
			}
			catch (Exception ex)
			{
				Tools.MessageBox.Show(ex.Message);
			}

			this.Close();
		}

		//Cancel button
		void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}
		#endregion

    }
}
