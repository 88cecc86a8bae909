// Stand-in for the maker's month calendar control, written for this project from the way
// FormMain and FormMain.Designer use it. This file holds the types around the control: the
// date items, the enums, the event arguments and handlers, and the settings objects.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velralor.Calendar
{
    public enum mcSelectionMode
    {
        None,
        One
    }

    /// <summary>
    /// Kept as a setting only; the stand-in has no keyboard-extended selection.
    /// </summary>
    public enum mcExtendedSelectionKey
    {
        None
    }

    /// <summary>
    /// Kept as a setting only; the stand-in draws no images.
    /// </summary>
    public enum mcItemAlign
    {
        TopRight,
        Center
    }

    /// <summary>
    /// Extra drawing for one day. Several items may be given for the same date; the calendar
    /// draws them together (bold if any is bold, the last back colour and text that are set).
    /// </summary>
    public class DateItem
    {
        public DateTime Date { get; set; }
        public bool BoldedDate { get; set; }
        /// <summary>Color.Empty keeps the calendar's own background.</summary>
        public Color BackColor1 { get; set; } = Color.Empty;
        /// <summary>Colour of Text. Color.Empty draws it black.</summary>
        public Color TextColor { get; set; } = Color.Empty;
        /// <summary>Short text drawn in the lower right of the day cell. Null or empty draws nothing.</summary>
        public string Text { get; set; }
    }

    public delegate void MonthChangedEventHandler(object sender, MonthChangedEventArgs e);
    public delegate void DaySelectedEventHandler(object sender, DaySelectedEventArgs e);
    public delegate void DayStateChangedEventHandler(object sender, DayStateChangedEventArgs e);

    public class MonthChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Days holds the newly selected days as short date strings of the current culture, so
    /// DateTime.Parse reads them back.
    /// </summary>
    public class DaySelectedEventArgs : EventArgs
    {
        public string[] Days { get; private set; }

        public DaySelectedEventArgs(string[] days)
        {
            Days = days;
        }
    }

    /// <summary>
    /// Setting Cancel in a "Before" event stops the change.
    /// </summary>
    public class DayStateChangedEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The month and year shown. Setting either moves the calendar and raises MonthChanged when
    /// the month shown changes.
    /// </summary>
    public class ActiveMonth
    {
        private MonthCalendar owner;
        private int month = DateTime.Today.Month;
        private int year = DateTime.Today.Year;

        internal ActiveMonth(MonthCalendar owner)
        {
            this.owner = owner;
        }

        public int Month
        {
            get { return month; }
            set
            {
                if (value < 1 || value > 12)
                { throw new ArgumentOutOfRangeException("Month"); }
                if (value == month)
                { return; }
                month = value;
                owner.OnActiveMonthChanged();
            }
        }

        public int Year
        {
            get { return year; }
            set
            {
                if (value < MonthCalendar.FirstYear || value > MonthCalendar.LastYear)
                { throw new ArgumentOutOfRangeException("Year"); }
                if (value == year)
                { return; }
                year = value;
                owner.OnActiveMonthChanged();
            }
        }

        /// <summary>
        /// Sets both at once so only one MonthChanged is raised.
        /// </summary>
        internal void Set(int newMonth, int newYear)
        {
            if (newMonth == month && newYear == year)
            { return; }
            month = newMonth;
            year = newYear;
            owner.OnActiveMonthChanged();
        }
    }

    public class Header
    {
        public Color BackColor1 { get; set; } = SystemColors.ActiveCaption;
        public Color TextColor { get; set; } = SystemColors.ActiveCaptionText;
        public Font Font { get; set; } = Control.DefaultFont;
        /// <summary>A design setting the Report tab switches off; this stand-in draws no arrows.</summary>
        public bool MonthSelectors { get; set; }
    }

    public class Footer
    {
        public Font Font { get; set; } = Control.DefaultFont;
    }

    public class Weekdays
    {
        public Font Font { get; set; } = Control.DefaultFont;
        public Color TextColor { get; set; } = Color.Black;
    }

    /// <summary>
    /// Kept as settings only; the stand-in draws no week numbers.
    /// </summary>
    public class Weeknumbers
    {
        public Color BackColor1 { get; set; } = Color.White;
        public Color BackColor2 { get; set; } = Color.White;
        public Font Font { get; set; } = Control.DefaultFont;
        public Color TextColor { get; set; } = Color.Black;
    }

    public class Month
    {
        public Image BackgroundImage { get; set; }
        public MonthColors Colors { get; private set; } = new MonthColors();
        /// <summary>Font of the day numbers.</summary>
        public Font DateFont { get; set; } = Control.DefaultFont;
        /// <summary>Font of DateItem.Text.</summary>
        public Font TextFont { get; set; } = Control.DefaultFont;
        public mcItemAlign ImageAlign { get; set; } = mcItemAlign.Center;
        public Transparency Transparency { get; private set; } = new Transparency();
    }

    public class MonthColors
    {
        /// <summary>The day under the mouse.</summary>
        public DayColors Focus { get; private set; } = new DayColors(Color.FromArgb(225, 230, 245), Color.FromArgb(180, 190, 220));
        public DayColors Selected { get; private set; } = new DayColors(Color.FromArgb(190, 200, 230), Color.FromArgb(90, 100, 150));
    }

    public class DayColors
    {
        public Color BackColor { get; set; }
        public Color Border { get; set; }

        public DayColors(Color backColor, Color border)
        {
            BackColor = backColor;
            Border = border;
        }
    }

    /// <summary>
    /// Alpha values (0 to 255) for the day backgrounds and the day texts.
    /// </summary>
    public class Transparency
    {
        public int Background { get; set; } = 255;
        public int Text { get; set; } = 255;
    }
}
