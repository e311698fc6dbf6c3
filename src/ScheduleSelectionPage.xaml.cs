/*
 * Lets the user pick a booking date on a Syncfusion calendar and then a start time from a picker,
 * storing the choice in the view model. Tapping a date gathers that day's calendar events into
 * formatted start-time strings, sets them as the view model's Timeslots, and enables the time
 * field only if there are any. Choosing a picker entry uses its index to look up the matching
 * timeslot in the view model's DictionaryTimeslots entry for the calendar's selected date. Because
 * of this, a date must be selected before a time is picked.
 */
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSATRA.Model;
using System.Collections.Generic;
using System;
using System.Linq;
using DALSATRA.ViewModel;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleSelectionPage : ContentPage
    {
        public ScheduleSelectionViewModel ScheduleSelectionViewModel;

        public ScheduleSelectionPage(int areaID, ScheduleSelectionSettings oSettings, string packageCode = null)
        {
            InitializeComponent();
            // Starts with no date selected, so no day's times are loaded until the user taps one.
            sfCalendar.SelectedDate = null;

            // The same instance is the binding context and the field that the event handlers use.
            BindingContext = ScheduleSelectionViewModel = new ScheduleSelectionViewModel(Navigation, oSettings, areaID, packageCode);
        }

        private void DdlPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;
            if(picker.SelectedItem != null)
            {
                if (ScheduleSelectionViewModel.DictionaryTimeslots.ContainsKey(sfCalendar.SelectedDate.Value.Date))
                {
                    // The picker index is used as a position in this date's list, so the list must
                    // be in the same order as the displayed strings. ElementAtOrDefault gives null
                    // for an out-of-range index, so an unmatched index leaves the booking
                    // unchanged.
                    if (ScheduleSelectionViewModel.DictionaryTimeslots[sfCalendar.SelectedDate.Value.Date].ElementAtOrDefault(picker.SelectedIndex) != null)
                    {
                        ScheduleSelectionViewModel.BookingTimeslot = ScheduleSelectionViewModel.DictionaryTimeslots[sfCalendar.SelectedDate.Value.Date][picker.SelectedIndex];
                        txtTime.Text = picker.SelectedItem.ToString();
                    }
                }
            } else
            {
                txtTime.Text = string.Empty;
                ScheduleSelectionViewModel.BookingTimeslot = null;
            }
        }

        private void SfCalendar_OnCalendarTapped(object sender, CalendarTappedEventArgs args)
        {
            IEnumerable<CalendarInlineEvent> Events = ((SfCalendar)sender).DataSource.Where(x => x.StartTime.Date == args.DateTime.Date);
            List<string> list = new List<string>();
            foreach (CalendarInlineEvent Event in Events.ToList())
            {
                string dateTimeFormat;
                // Whole hours drop the minutes: 9:00 shows as "9 AM", while 9:30 shows as "9:30
                // AM".
                if (Event.StartTime.Minute == 0)
                {
                    dateTimeFormat = "h tt";
                }
                else
                {
                    dateTimeFormat = "h:mm tt";
                }
                list.Add(Event.StartTime.ToString(dateTimeFormat));
            }
            ScheduleSelectionViewModel.Timeslots = list;

            // A day with no events disables the time field, which also stops GrdTime_Tapped from
            // opening the picker.
            if(list.Count > 0)
            {
                txtTime.IsEnabled = true;
            } else
            {
                txtTime.IsEnabled = false;
            }
        }

        private void GrdTime_Tapped(object sender, EventArgs e)
        {
            if (txtTime.IsEnabled)
            {
                // Force focus to picker
                Device.BeginInvokeOnMainThread(() => {
                    ddlPicker.Focus();
                });
            }
        }
    }
}
