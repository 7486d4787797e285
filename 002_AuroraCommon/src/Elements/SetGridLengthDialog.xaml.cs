/*
 * Modal dialog for choosing a GridLength. The user picks the unit with Auto, Star or Pixel radio
 * buttons and types the value in a text box. The caller may set GridLength before showing the
 * dialog and reads it back after DialogResult is true. On load, the current length is shown in the
 * buttons and text box. Each unit click rebuilds the length from the typed value, and OK builds
 * the final one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Aurora.Common.Elements
{
	/// <summary>
	/// Interaction logic for SetGridLengthDialog.xaml
	/// </summary>
	public partial class SetGridLengthDialog : System.Windows.Window
	{
		/// <summary>
		/// A default GridLength has unit Auto and value 0. The dialog starts in this state unless
		/// the caller sets GridLength.
		/// </summary>
		private GridLength gridLength = new GridLength();

		//*****************************************************************************
		//  PARAMETERLESS CONSTUCTOR
		//*****************************************************************************
		public SetGridLengthDialog()
		{
			InitializeComponent();

			txbValue.Text = "";

			// CenterOwner only has an effect if the caller sets Owner before showing the dialog.
			WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
		}
		//*****************************************************************************
		#region Properties
		public GridLength GridLength
		{
			get
			{
				return this.gridLength;
			}
			set
			{
				this.gridLength = value;
			}
		}
		#endregion
		//*****************************************************************************
		//Window1
		private void WindowLoaded(object sender, EventArgs e)
		{
			this.btnOK.Click += new RoutedEventHandler(btnOK_Click);
			SetRadioButtons();
			SetValue();
			this.btnAuto.Click += new RoutedEventHandler(btn_Click);
			this.btnPixel.Click += new RoutedEventHandler(btn_Click);
			this.btnStar.Click += new RoutedEventHandler(btn_Click);
		}
		//*****************************************************************************
		private double GetTextBoxValue()
		{
			try
			{
				// Conversion uses the current culture. Text that cannot be parsed, or that is
				// negative, NaN or infinite, falls back to 1.0. For example, "abc" and "-3" both
				// give 1.0, while "2.5" gives 2.5.
				double value = System.Convert.ToDouble(txbValue.Text.ToString());
				if (value < 0.0 || double.IsNaN(value) || double.IsInfinity(value))
					return 1.0;
				return value;
			}
			catch
			{
				return 1.0;
			}
		}
		//*****************************************************************************
		private void btn_Click(object sender, RoutedEventArgs e)
		{
			if (btnStar.IsChecked == true)
			{
				this.gridLength = new GridLength(GetTextBoxValue(), GridUnitType.Star);
			}
			else if (btnPixel.IsChecked == true)
			{
				this.gridLength = new GridLength(GetTextBoxValue(), GridUnitType.Pixel);
			}
			else if (btnAuto.IsChecked == true)
			{
				this.gridLength = new GridLength(GetTextBoxValue(), GridUnitType.Auto);
			}

			// The buttons and text box are refreshed from the length just built, so the text box
			// is enabled or disabled to match the chosen unit.
			SetRadioButtons();
		}
		//*****************************************************************************
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (btnAuto.IsChecked == true)
			{
				// An Auto length stores 0 here, whatever is in the text box.
				this.gridLength = new GridLength(0.0, GridUnitType.Auto);
			}
			if (btnPixel.IsChecked == true)
			{
				this.gridLength = new GridLength(GetTextBoxValue(), GridUnitType.Pixel);
			}
			if (btnStar.IsChecked == true)
			{
				this.gridLength = new GridLength(GetTextBoxValue(), GridUnitType.Star);
			}
			this.DialogResult = true;
			this.Close();
		}
		//*****************************************************************************
		private void SetRadioButtons()
		{
			switch (gridLength.GridUnitType)
			{
				case GridUnitType.Auto:
					btnAuto.IsChecked = true;
					txbValue.IsEnabled = false;
					break;
				case GridUnitType.Star:
					btnStar.IsChecked = true;
					// Moves the text box to grid row 1 (Star) or row 2 (Pixel), next to the chosen
					// option. Auto keeps the current row but disables the text box.
					txbValue.SetValue(Grid.RowProperty, 1);
					txbValue.IsEnabled = true;
					break;
				case GridUnitType.Pixel:
					btnPixel.IsChecked = true;
					txbValue.SetValue(Grid.RowProperty, 2);
					txbValue.IsEnabled = true;
					break;
			}
		}
		//*****************************************************************************
		private void SetValue()
		{
			txbValue.Text = gridLength.Value.ToString();
		}
		//*****************************************************************************
	}
}
