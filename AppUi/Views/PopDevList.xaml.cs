/*
 * Builds a device list from the rows of the shared device table and returns the picked device's
 * ProId to the main page, then navigates back. The list is rebuilt each time the page appears or
 * the popup-opened handler runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Runtime.CompilerServices;
using AppUi.Modes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace AppUi.Views;

 
public partial class PopDevList : ContentPage
{
	/// <summary>
	/// Shell navigation copies the "source" query parameter into Source.
	/// </summary>
	[QueryProperty(nameof(Source), "source")]
	public class DetailPage : ContentPage
    {
        private ushort source;

        public ushort Source
        {
            get => source;
            set
            {
                source = value;
                OnPropertyChanged(nameof(Source));
            }
        }
    }

    public ushort ProId { get; set; }

	public PopDevList()
	{
		InitializeComponent();
		 
	}
     
 
     private void onOpened(object sender, CommunityToolkit.Maui.Core.PopupOpenedEventArgs e)
     {
          Initi();
     }
     
    private void Initi()
    {
        var items = new ObservableCollection<object>();
        foreach (System.Data.DataRow row in AppCommon.DeviceDt.Rows)
        {
            LstItem item = new LstItem();
            item.Text = row["devname"].ToString();
            // The shown input count is the stored innum minus two. For example, an innum of 10
            // shows as "8". A non-numeric innum makes the parse throw.
            item.InputNum = (int.Parse(row["innum"].ToString())-2).ToString();
            item.OutputNum = row["outnum"].ToString();
            item.ProId = ushort.Parse(row["proid"].ToString());
            items.Add(item);
        }
        lv.ItemsSource = items;
    }

	protected override void OnAppearing()
	{
		base.OnAppearing();
        Initi();
    }


    //设备选择事件
    private async void OnDeviceSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // The selected item is cast to LstItem before its ProId is read.
        var proId = (ushort)((e.SelectedItem as AppUi.Modes.LstItem).ProId );
        AppCommon.MainPage.OnResultReturned(proId);
        // The result is handed to the main page before the page is popped.
        await Shell.Current.GoToAsync("..");
    }
	private async void OnCloseModalClicked(object sender, EventArgs e)
	{
		  await Shell.Current.GoToAsync("..");
	}
}
