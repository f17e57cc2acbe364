/*
 * Code-behind for a toolbar that places its buttons in one of two grid-column layouts, chosen by
 * the control's Tag. Button clicks are forwarded to the shared AppUIState instance, which opens
 * windows or starts annotation. On load, Tag "1" selects the narrower content-only layout and any
 * other Tag selects the call layout. DisplayAnotation repeats the same Tag test to find the
 * annotation button's column. The dial-pad and settings handlers close the more-options popup and
 * disable the call session view model before opening their window.
 */
using System.Windows;
using System.Windows.Threading;
using NemoClient.Locator;
using NemoClient.View;
using System.Timers;
using System;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
using NemoClient.Controls.Animation;
using log4net;
using System.Windows.Media.Animation;
using System.Runtime.Remoting.Messaging;

namespace NemoClient.Controls.UserControl
{
	/// <summary>
	/// ToolBarUC.xaml 的交互逻辑
	/// </summary>
	public partial class ToolBarUC : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// The logger is named after the ContentSendWindow type, so this control's entries appear
		/// under that name.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(ContentSendWindow).Name);

		public ToolBarUC()
		{
			this.InitializeComponent();

			// Anonymous users get the record column collapsed before the first layout. The call
			// layout keeps c4 at zero width; the content-only layout widens it again.
			if (AppUIState.getIntance().mAnonymousLogin)
			{
				this.c4.Width = new GridLength(0);
			}
		}

		private void StopSharing_Click(object sender, RoutedEventArgs e)
		{
			AppUIState.getIntance().CloseContentSendWindow();
		}

		private void DialPadButton_Click(object sender, RoutedEventArgs e)
		{
			this.pop_more.IsOpen = false;
			ViewModelLocator.Instance.CallSessionVM.IsEnabled = false;
			AppUIState.getIntance().OpenDTMFBoardWindow();
		}

		private void SettingsButton_Click(object sender, RoutedEventArgs e)
		{
			this.pop_more.IsOpen = false;
			ViewModelLocator.Instance.CallSessionVM.IsEnabled = false;
			AppUIState.getIntance().OpenSettingWindow();
		}

		private void CommonButton_Click(object sender, RoutedEventArgs e)
		{

		}

		private void Anotation_Click(object sender, RoutedEventArgs e)
		{
			log.Info("BtnAnnotationBoard_Click");
			// If the annotation window is already visible, only its toolbar is switched. Otherwise
			// annotation is started.
			if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
			{
				AppUIState.getIntance().AnnotationWindow.SwithToolbar();
			}
			else
			{
				AppUIState.getIntance().StartAnnotation();
			}
		}

		public void SwitchContentOnlyLayout()
		{
			// Shrinks to 433 pixels and shifts each button one column to the right of its
			// call-layout position. Columns 0 and 8 become fixed 10-pixel margins.
			this.Width = 433;

			//c0~c8
			this.c0.Width = new GridLength(10, GridUnitType.Pixel);
			this.c8.Width = new GridLength(10, GridUnitType.Pixel);
			// Column 4 holds the content buttons here; the record buttons move to column 5.
			this.c4.Width = new GridLength(1, GridUnitType.Star);

			Grid.SetColumn(this.morebtn, 1);
			Grid.SetColumn(this.btn_anotation, 2);
			Grid.SetColumn(this.MeetingMgrBtn, 3);
			Grid.SetColumn(this.MeetingMgrForbiddenBtn, 3);
			Grid.SetColumn(this.ContentNormalBtn, 4);
			Grid.SetColumn(this.ContentForbiddenBtn, 4);
			Grid.SetColumn(this.StartRecordBtn, 5);
			Grid.SetColumn(this.StartRecordForbiddenBtn, 5);
			Grid.SetColumn(this.StopRecordBtn, 5);
			Grid.SetColumn(this.StopRecordForbiddenBtn, 5);

			//button
			this.c5.Width = new GridLength(0, GridUnitType.Pixel);
			this.c6.Width = new GridLength(0, GridUnitType.Pixel);
			this.c7.Width = new GridLength(0, GridUnitType.Pixel);

			//mute
			this.UnMute.Visibility = Visibility.Collapsed;
			this.Mute.Visibility = Visibility.Collapsed;

		}

		public void SwitchCallLayout()
		{
			// Restores the 650-pixel layout, with star-sized margins and star-sized columns 5 to
			// 7.
			this.Width = 650;

			this.c0.Width = new GridLength(1, GridUnitType.Star);
			this.c8.Width = new GridLength(1, GridUnitType.Star);

			//button
			this.c5.Width = new GridLength(1, GridUnitType.Star);
			this.c6.Width = new GridLength(1, GridUnitType.Star);
			this.c7.Width = new GridLength(1, GridUnitType.Star);

			Grid.SetColumn(this.morebtn, 0);
			Grid.SetColumn(this.btn_anotation, 1);
			Grid.SetColumn(this.MeetingMgrBtn, 2);
			Grid.SetColumn(this.MeetingMgrForbiddenBtn, 2);
			Grid.SetColumn(this.ContentNormalBtn, 3);
			Grid.SetColumn(this.ContentForbiddenBtn, 3);
			Grid.SetColumn(this.StartRecordBtn, 4);
			Grid.SetColumn(this.StartRecordForbiddenBtn, 4);
			Grid.SetColumn(this.StopRecordBtn, 4);
			Grid.SetColumn(this.StopRecordForbiddenBtn, 4);
		}

		public void DisplayAnotation(bool isVisible)
		{
			// With Tag "1" the annotation button is in column 2, otherwise in column 1. Showing it
			// gives that column a star width; hiding it gives zero pixels.
			if (this.Tag.Equals("1"))
			{
				if (isVisible)
				{
					this.c2.Width = new GridLength(1, GridUnitType.Star);
				}
				else
				{
					this.c2.Width = new GridLength(0, GridUnitType.Pixel);
				}
			}
			else
			{
				if (isVisible)
				{
					this.c1.Width = new GridLength(1, GridUnitType.Star);
				}
				else
				{
					this.c1.Width = new GridLength(0, GridUnitType.Pixel);
				}
			}
		}


		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Tag must be set, since Equals is called on it directly.
			if (this.Tag.Equals("1"))
			{
				this.SwitchContentOnlyLayout();
			}
			else
			{
				this.SwitchCallLayout();
			}

			// Shown only after a layout has been applied, so it first appears with its columns
			// already arranged.
			this.Visibility = Visibility.Visible;
		}

		public void HidePop()
		{
			if (this.pop_more.IsOpen)
			{
				this.pop_more.IsOpen = false;
			}
		}
	}
}
