/*
 * Wraps one Coverage record as a bindable list row. The constructor copies four of its text fields
 * into properties, and each setter goes through Prism's SetProperty so bound views are told when a
 * value actually changes.
 */
using Prism.Mvvm;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy.PolicyDetails
{
    public class PolicyCoverageItemViewModel : BindableBase
    {
        private string _covTypeCd;
        private string _covName;
        private string _covDisplayValue;
        private string _vinNo;
        /// <summary>
        /// The constructor does not touch this field, so it stays false until a caller assigns it.
        /// </summary>
        private bool _shouldShowBottomLine;

        /// <summary>
        /// This is the fixed value to use when displaying the list item control.
        /// </summary>
        /// <value>The height of the coverage item.</value>
        public int CoverageItemHeight => 73;

        public string CovTypeCd
        {
            get => _covTypeCd;
            set => SetProperty(ref _covTypeCd, value);
        }

        public string CovName
        {
            get => _covName;
            set => SetProperty(ref _covName, value);
        }

        public string CovDisplayValue
        {
            get => _covDisplayValue;
            set => SetProperty(ref _covDisplayValue, value);
        }

        public string VinNo
        {
            get => _vinNo;
            set => SetProperty(ref _vinNo, value);
        }

        public bool ShouldShowBottomLine
        {
            get => _shouldShowBottomLine;
            set => SetProperty(ref _shouldShowBottomLine, value);
        }

        /// <summary>
        /// Reads coverage without a null check, so a null argument throws NullReferenceException on
        /// the first assignment.
        /// </summary>
        public PolicyCoverageItemViewModel(Coverage coverage)
        {
            VinNo = coverage.VinNo;
            CovTypeCd = coverage.CovTypeCd;
            CovName = coverage.CovName;
            CovDisplayValue = coverage.CovDisplayValue;
        }
    }
}
