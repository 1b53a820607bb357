/*
 * Holds display state for a billing dashboard view: header and day-count text, a numeric day
 * count, dialer dimensions, a foreground color and four flags. Every setter goes through
 * BindableBase.SetProperty, so bound views are notified only when a value actually changes, and
 * assigning the same value does nothing. No property is derived from another; callers set each
 * value themselves, and nothing here keeps IsBefore, IsToday and IsAfter mutually exclusive.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class BillingDashBoardModel : BaseModel
    {
        public BillingDashBoardModel()
        {
        }

        /// <summary>
        /// Strings start empty rather than null, so bindings show blank text before the first
        /// assignment.
        /// </summary>
        private string _txtDays = string.Empty;
        public string txtDays
        {
            get
            {
                return _txtDays;
            }
            set
            {
                SetProperty(ref _txtDays, value);
            }
        }


        /// <summary>
        /// Both dialer dimensions stay 0 until a caller sets them; no bounds are checked.
        /// </summary>
        private double _dialerWidth;
        public double dialerWidth
        {
            get
            {
                return _dialerWidth;
            }
            set
            {
                SetProperty(ref _dialerWidth, value);
            }
        }

        private double _dialerHeight;
        public double dialerHeight
        {
            get
            {
                return _dialerHeight;
            }
            set
            {
                SetProperty(ref _dialerHeight, value);
            }
        }

        private string _txtHeader = string.Empty;
        public string txtHeader
        {
            get
            {
                return _txtHeader;
            }
            set
            {
                SetProperty(ref _txtHeader, value);
            }
        }

        /// <summary>
        /// Days is independent of txtDays; setting one does not update the other.
        /// </summary>
        private int _Days;
        public int Days
        {
            get
            {
                return _Days;
            }
            set
            {
                SetProperty(ref _Days, value);
            }
        }

        /// <summary>
        /// Starts transparent, so anything bound to it draws nothing visible until a color is
        /// assigned.
        /// </summary>
        private Color _foreColor = Color.Transparent;
        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                SetProperty(ref _foreColor, value);
            }
        }

        private bool _isBefore;
        public bool IsBefore
        {
            get
            {
                return _isBefore;
            }
            set
            {
                SetProperty(ref _isBefore, value);
            }
        }

        private bool _isToday;
        public bool IsToday
        {
            get
            {
                return _isToday;
            }
            set
            {
                SetProperty(ref _isToday, value);
            }
        }

        private bool _isAfter;
        public bool IsAfter
        {
            get
            {
                return _isAfter;
            }
            set
            {
                SetProperty(ref _isAfter, value);
            }
        }

        private bool _isPayment;
        public bool IsPayment
        {
            get
            {
                return _isPayment;
            }
            set
            {
                SetProperty(ref _isPayment, value);
            }
        }
    }
}
