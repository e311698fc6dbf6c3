// Stand-in for Syncfusion's SfCalendar for Xamarin.Forms and its licensing (not served here): a
// calendar that holds the events, blackout dates and date range it is given and raises
// OnCalendarTapped when the stand-in screen taps a date. No licence key is ever valid: the calendar
// says so once on the screen, as the real control does, then works on.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string RegisteredKey { get; private set; }

        public static void RegisterLicense(string key) => RegisteredKey = key;

        /// <summary>No key is valid: the real keys come from the vendor's licence server.</summary>
        public static bool IsValid => false;
    }
}

namespace Syncfusion.SfCalendar.XForms
{
    public class CalendarInlineEvent
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public Color Color { get; set; }
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent> { }

    public class CalendarTappedEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }

    public class MonthLabelSettings { }

    public class MonthViewSettings
    {
        public string DayLabelTextAlignment { get; set; }
        public Color CurrentMonthTextColor { get; set; }
        public Color CurrentMonthBackgroundColor { get; set; }
        public Color PreviousMonthTextColor { get; set; }
        public Color PreviousMonthBackgroundColor { get; set; }
        public Color HeaderTextColor { get; set; }
        public Color HeaderBackgroundColor { get; set; }
        public Color SelectedDayTextColor { get; set; }
        public Color DateSelectionColor { get; set; }
        public Color TodayTextColor { get; set; }
        public Color DayHeaderBackgroundColor { get; set; }
        public Color DayHeaderTextColor { get; set; }
        public Color InlineBackgroundColor { get; set; }
        public string CellGridOptions { get; set; }
        public double DayFontSize { get; set; }
        public MonthLabelSettings MonthLabelSettings { get; set; }
    }

    public class YearViewSettings
    {
        public string LabelAlignment { get; set; }
        public Color YearHeaderTextColor { get; set; }
        public Color HeaderBackground { get; set; }
        public Color MonthHeaderTextColor { get; set; }
    }

    public class SfCalendar : View
    {
        static bool _licenceMessageShown;

        /// <summary>Raised once, with the licence message, for the screen to show.</summary>
        public static event Action<string> LicenceMessage;

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(CalendarEventCollection), typeof(SfCalendar));
        public static readonly BindableProperty BlackoutDatesProperty = BindableProperty.Create(nameof(BlackoutDates), typeof(List<DateTime>), typeof(SfCalendar));
        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(nameof(MinDate), typeof(DateTime), typeof(SfCalendar), DateTime.MinValue);
        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(nameof(MaxDate), typeof(DateTime), typeof(SfCalendar), DateTime.MaxValue);
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfCalendar));

        public SfCalendar()
        {
            if (!SyncfusionLicenseProvider.IsValid && !_licenceMessageShown)
            {
                _licenceMessageShown = true;
                LicenceMessage?.Invoke("Syncfusion licence: the registered key is not valid.");
            }
        }

        public CalendarEventCollection DataSource { get => (CalendarEventCollection)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public List<DateTime> BlackoutDates { get => (List<DateTime>)GetValue(BlackoutDatesProperty); set => SetValue(BlackoutDatesProperty, value); }
        public DateTime MinDate { get => (DateTime)GetValue(MinDateProperty); set => SetValue(MinDateProperty, value); }
        public DateTime MaxDate { get => (DateTime)GetValue(MaxDateProperty); set => SetValue(MaxDateProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public double HeaderHeight { get; set; }
        public bool ShowYearView { get; set; }
        public int MaximumEventIndicatorCount { get; set; }
        public bool ShowInlineEvents { get; set; }
        public MonthViewSettings MonthViewSettings { get; set; }
        public YearViewSettings YearViewSettings { get; set; }

        public event EventHandler<CalendarTappedEventArgs> OnCalendarTapped;

        /// <summary>A finger on a day: selects it and raises OnCalendarTapped, unless the day is
        /// out of range or blacked out.</summary>
        public bool Tap(DateTime date)
        {
            if (date.Date < MinDate.Date || date.Date > MaxDate.Date || (BlackoutDates?.Contains(date.Date) ?? false))
                return false;
            SelectedDate = date.Date;
            OnCalendarTapped?.Invoke(this, new CalendarTappedEventArgs { DateTime = date.Date });
            return true;
        }
    }
}
