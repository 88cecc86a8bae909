// Stand-in for the maker's month calendar control, written for this project from the way
// FormMain and FormMain.Designer use it. It paints one month as a grid of days, draws the
// DateItems given for each day, and lets the user select days with the mouse.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Velralor.Calendar
{
    public class MonthCalendar : Control
    {
        internal const int FirstYear = 1753;
        internal const int LastYear = 9998;
        private const int Columns = 7;
        private const int Rows = 6;

        private List<DateItem> dateItems = new List<DateItem>();
        private List<DateTime> selectedDates = new List<DateTime>();
        private ReadOnlyCollection<DateTime> selectedDatesView;
        private CultureInfo culture = CultureInfo.CurrentCulture;
        private DateTime minDate = new DateTime(FirstYear, 1, 1);
        private DateTime maxDate = new DateTime(LastYear, 12, 31);
        /// <summary>Cell index under the mouse, or -1.</summary>
        private int hoverIndex = -1;

        public event MonthChangedEventHandler MonthChanged;
        /// <summary>Raised after the user selects a day with the mouse.</summary>
        public event DaySelectedEventHandler DaySelected;
        /// <summary>
        /// Raised before the user deselects a day by clicking it again. Setting Cancel keeps the
        /// day selected. Picking another day in SelectionMode One replaces the selection without
        /// this event.
        /// </summary>
        public event DayStateChangedEventHandler BeforeDayDeselected;

        public MonthCalendar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            ActiveMonth = new ActiveMonth(this);
            Header = new Header();
            Footer = new Footer();
            Month = new Month();
            Weekdays = new Weekdays();
            Weeknumbers = new Weeknumbers();
            selectedDatesView = new ReadOnlyCollection<DateTime>(selectedDates);
        }

        protected override Size DefaultSize
        {
            get { return new Size(240, 200); }
        }

        public ActiveMonth ActiveMonth { get; private set; }
        public Header Header { get; private set; }
        public Footer Footer { get; private set; }
        public Month Month { get; private set; }
        public Weekdays Weekdays { get; private set; }
        public Weeknumbers Weeknumbers { get; private set; }
        public ImageList ImageList { get; set; }
        public mcSelectionMode SelectionMode { get; set; } = mcSelectionMode.One;
        public mcExtendedSelectionKey ExtendedSelectionKey { get; set; } = mcExtendedSelectionKey.None;
        /// <summary>Whether days of the previous and next month can be clicked (when shown).</summary>
        public bool SelectTrailingDates { get; set; } = true;
        public bool ShowTrailingDates { get; set; } = true;
        /// <summary>Design settings the Report tab switches off; this stand-in draws neither.</summary>
        public bool ShowToday { get; set; }
        public bool ShowFooter { get; set; }

        /// <summary>
        /// Culture of the month and weekday names and of the first day of the week. The date
        /// strings in the events always use the current culture.
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture; }
            set
            {
                culture = value ?? CultureInfo.CurrentCulture;
                Invalidate();
            }
        }

        /// <summary>Days before MinDate's day cannot be selected.</summary>
        public DateTime MinDate
        {
            get { return minDate; }
            set { minDate = value; Invalidate(); }
        }

        /// <summary>Days after MaxDate's day cannot be selected.</summary>
        public DateTime MaxDate
        {
            get { return maxDate; }
            set { maxDate = value; Invalidate(); }
        }

        /// <summary>
        /// The selected days (time part zero), in the order they were selected. Read only; use
        /// SelectDate and ClearSelection to change it.
        /// </summary>
        public ReadOnlyCollection<DateTime> SelectedDates
        {
            get { return selectedDatesView; }
        }

        public void AddDateInfo(DateItem[] info)
        {
            if (info == null)
            { return; }
            foreach (DateItem item in info)
            {
                if (item != null)
                { dateItems.Add(item); }
            }
            Invalidate();
        }

        public void ResetDateInfo()
        {
            dateItems.Clear();
            Invalidate();
        }

        /// <summary>
        /// Selects the day of date and shows its month (raising MonthChanged if the month shown
        /// changes). DaySelected is not raised. Days outside MinDate and MaxDate are ignored.
        /// </summary>
        public void SelectDate(DateTime date)
        {
            DateTime day = date.Date;
            if (SelectionMode == mcSelectionMode.None || !IsInRange(day))
            { return; }
            if (SelectionMode == mcSelectionMode.One)
            { selectedDates.Clear(); }
            if (!selectedDates.Contains(day))
            { selectedDates.Add(day); }
            Invalidate();
            ActiveMonth.Set(day.Month, day.Year);
        }

        /// <summary>
        /// Deselects every day without raising BeforeDayDeselected.
        /// </summary>
        public void ClearSelection()
        {
            selectedDates.Clear();
            Invalidate();
        }

        internal void OnActiveMonthChanged()
        {
            hoverIndex = -1;
            Invalidate();
            OnMonthChanged(new MonthChangedEventArgs());
        }

        protected virtual void OnMonthChanged(MonthChangedEventArgs e)
        {
            MonthChanged?.Invoke(this, e);
        }

        protected virtual void OnDaySelected(DaySelectedEventArgs e)
        {
            DaySelected?.Invoke(this, e);
        }

        protected virtual void OnBeforeDayDeselected(DayStateChangedEventArgs e)
        {
            BeforeDayDeselected?.Invoke(this, e);
        }

        private bool IsInRange(DateTime day)
        {
            return day >= minDate.Date && day <= maxDate.Date;
        }

        private void ClickDay(DateTime day)
        {
            if (SelectionMode == mcSelectionMode.None)
            { return; }

            if (selectedDates.Contains(day))
            {
                var args = new DayStateChangedEventArgs();
                OnBeforeDayDeselected(args);
                if (!args.Cancel)
                {
                    selectedDates.Remove(day);
                    Invalidate();
                }
                return;
            }

            if (SelectionMode == mcSelectionMode.One)
            { selectedDates.Clear(); }
            selectedDates.Add(day);
            Invalidate();
            // A trailing day brings its own month into view.
            ActiveMonth.Set(day.Month, day.Year);
            OnDaySelected(new DaySelectedEventArgs(new string[] { day.ToShortDateString() }));
        }

        // Layout

        private int HeaderHeight
        {
            get { return Header.Font.Height + 8; }
        }

        private int WeekdaysHeight
        {
            get { return Weekdays.Font.Height + 6; }
        }

        private RectangleF GridRect
        {
            get
            {
                int top = HeaderHeight + WeekdaysHeight;
                return new RectangleF(0, top, ClientSize.Width, Math.Max(0, ClientSize.Height - top));
            }
        }

        private DateTime FirstCellDate()
        {
            DateTime first = new DateTime(ActiveMonth.Year, ActiveMonth.Month, 1);
            int offset = ((int)first.DayOfWeek - (int)culture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            return first.AddDays(-offset);
        }

        private RectangleF CellRect(int index)
        {
            RectangleF grid = GridRect;
            float width = grid.Width / Columns;
            float height = grid.Height / Rows;
            return new RectangleF(grid.X + (index % Columns) * width, grid.Y + (index / Columns) * height, width, height);
        }

        /// <summary>
        /// Index of the cell at point, or -1 when there is none or its day cannot be clicked.
        /// </summary>
        private int HitTest(Point point)
        {
            RectangleF grid = GridRect;
            if (grid.Width <= 0 || grid.Height <= 0 || !grid.Contains(point))
            { return -1; }
            int column = Math.Min(Columns - 1, (int)((point.X - grid.X) * Columns / grid.Width));
            int row = Math.Min(Rows - 1, (int)((point.Y - grid.Y) * Rows / grid.Height));
            int index = row * Columns + column;
            DateTime day = FirstCellDate().AddDays(index);
            if (day.Month != ActiveMonth.Month && !(ShowTrailingDates && SelectTrailingDates))
            { return -1; }
            return IsInRange(day) ? index : -1;
        }

        // Mouse

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = HitTest(e.Location);
            if (index != hoverIndex)
            {
                hoverIndex = index;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hoverIndex != -1)
            {
                hoverIndex = -1;
                Invalidate();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
            { return; }

            int index = HitTest(e.Location);
            if (index >= 0)
            { ClickDay(FirstCellDate().AddDays(index)); }
        }

        // Painting

        private static Color WithAlpha(Color color, int alpha)
        {
            return Color.FromArgb(Math.Max(0, Math.Min(255, alpha)), color);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            DateTimeFormatInfo format = culture.DateTimeFormat;

            using (var center = new StringFormat())
            {
                center.Alignment = StringAlignment.Center;
                center.LineAlignment = StringAlignment.Center;

                // Header: month name and year.
                var headerRect = new Rectangle(0, 0, ClientSize.Width, HeaderHeight);
                using (var back = new SolidBrush(Header.BackColor1))
                using (var text = new SolidBrush(Header.TextColor))
                {
                    g.FillRectangle(back, headerRect);
                    string title = string.Format("{0} {1}", format.GetMonthName(ActiveMonth.Month), ActiveMonth.Year);
                    g.DrawString(title, Header.Font, text, headerRect, center);
                }

                // Weekday names, starting at the culture's first day of the week.
                using (var text = new SolidBrush(Weekdays.TextColor))
                using (var line = new Pen(Color.Silver))
                {
                    float width = ClientSize.Width / (float)Columns;
                    for (int column = 0; column < Columns; column++)
                    {
                        string name = format.AbbreviatedDayNames[((int)format.FirstDayOfWeek + column) % 7];
                        var rect = new RectangleF(column * width, HeaderHeight, width, WeekdaysHeight);
                        g.DrawString(name, Weekdays.Font, text, rect, center);
                    }
                    int y = HeaderHeight + WeekdaysHeight - 1;
                    g.DrawLine(line, 0, y, ClientSize.Width, y);
                }

                RectangleF grid = GridRect;
                if (Month.BackgroundImage != null)
                { g.DrawImage(Month.BackgroundImage, grid); }

                DateTime firstCell = FirstCellDate();
                Dictionary<DateTime, List<DateItem>> items = ItemsByDay(firstCell, firstCell.AddDays(Rows * Columns - 1));
                using (var boldFont = new Font(Month.DateFont, FontStyle.Bold))
                {
                    for (int index = 0; index < Rows * Columns; index++)
                    {
                        DateTime day = firstCell.AddDays(index);
                        bool inMonth = day.Month == ActiveMonth.Month;
                        if (!inMonth && !ShowTrailingDates)
                        { continue; }
                        List<DateItem> dayItems;
                        items.TryGetValue(day, out dayItems);
                        PaintDay(g, CellRect(index), day, inMonth, index == hoverIndex, dayItems, boldFont);
                    }
                }
            }
        }

        private Dictionary<DateTime, List<DateItem>> ItemsByDay(DateTime from, DateTime to)
        {
            var result = new Dictionary<DateTime, List<DateItem>>();
            foreach (DateItem item in dateItems)
            {
                DateTime day = item.Date.Date;
                if (day < from || day > to)
                { continue; }
                List<DateItem> list;
                if (!result.TryGetValue(day, out list))
                {
                    list = new List<DateItem>();
                    result.Add(day, list);
                }
                list.Add(item);
            }
            return result;
        }

        private void PaintDay(Graphics g, RectangleF cell, DateTime day, bool inMonth, bool hover, List<DateItem> dayItems, Font boldFont)
        {
            // Several items for one day: bold if any is, the last back colour and text that are set.
            bool bold = false;
            Color itemBack = Color.Empty;
            string itemText = null;
            Color itemTextColor = Color.Empty;
            if (dayItems != null)
            {
                foreach (DateItem item in dayItems)
                {
                    bold |= item.BoldedDate;
                    if (!item.BackColor1.IsEmpty)
                    { itemBack = item.BackColor1; }
                    if (!string.IsNullOrEmpty(item.Text))
                    {
                        itemText = item.Text;
                        itemTextColor = item.TextColor;
                    }
                }
            }

            var rect = new RectangleF(cell.X + 1, cell.Y + 1, cell.Width - 3, cell.Height - 3);
            bool selected = selectedDates.Contains(day);
            Color back = selected ? Month.Colors.Selected.BackColor : !itemBack.IsEmpty ? itemBack : hover ? Month.Colors.Focus.BackColor : Color.Empty;
            Color border = selected ? Month.Colors.Selected.Border : hover ? Month.Colors.Focus.Border : Color.Empty;

            if (!back.IsEmpty)
            {
                using (var brush = new SolidBrush(WithAlpha(back, Month.Transparency.Background)))
                { g.FillRectangle(brush, rect); }
            }
            if (!border.IsEmpty)
            {
                using (var pen = new Pen(border))
                { g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height); }
            }

            Color dateColor = inMonth && IsInRange(day) ? ForeColor : SystemColors.GrayText;
            using (var brush = new SolidBrush(WithAlpha(dateColor, Month.Transparency.Text)))
            using (var center = new StringFormat())
            {
                center.Alignment = StringAlignment.Center;
                center.LineAlignment = StringAlignment.Center;
                g.DrawString(day.Day.ToString(), bold ? boldFont : Month.DateFont, brush, rect, center);
            }

            if (itemText != null)
            {
                Color textColor = itemTextColor.IsEmpty ? Color.Black : itemTextColor;
                using (var brush = new SolidBrush(WithAlpha(textColor, Month.Transparency.Text)))
                using (var corner = new StringFormat())
                {
                    corner.Alignment = StringAlignment.Far;
                    corner.LineAlignment = StringAlignment.Far;
                    g.DrawString(itemText, Month.TextFont, brush, rect, corner);
                }
            }
        }
    }
}
