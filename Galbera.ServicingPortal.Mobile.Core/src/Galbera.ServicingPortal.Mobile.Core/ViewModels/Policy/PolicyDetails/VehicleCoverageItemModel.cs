/*
 * Groups a vehicle's coverage list with its VIN, make and model, and two identifiers as bindable
 * properties that the constructor fills once. Each setter uses Prism's SetProperty, which raises
 * PropertyChanged only when the new value differs from the stored one.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy.PolicyDetails
{
    public class VehicleCoverageItemModel : BindableBase
    {
        private List<Models.Coverage> _coverages;
        private string _vinNo;
        private string _makeModel;
        private long _policySummaryId;
        private string _nextLevelMappingId;

        /// <summary>
        /// Assigning a different list notifies bindings, but adding or removing items in the
        /// existing list does not, since List&lt;T&gt; raises no change events.
        /// </summary>
        public List<Models.Coverage> Coverages
        {
            get => _coverages;
            set => SetProperty(ref _coverages, value);
        }

        public string VinNo
        {
            get => _vinNo;
            set => SetProperty(ref _vinNo, value);
        }

        public string MakeModel
        {
            get => _makeModel;
            set => SetProperty(ref _makeModel, value);
        }

        public long PolicySummaryId
        {
            get => _policySummaryId;
            set => SetProperty(ref _policySummaryId, value);
        }

        public string NextLevelMappingId
        {
            get => _nextLevelMappingId;
            set => SetProperty(ref _nextLevelMappingId, value);
        }

        /// <summary>
        /// Stores the given list reference itself and accepts null for any string or list argument
        /// without checks.
        /// </summary>
        public VehicleCoverageItemModel(List<Models.Coverage> coverages, string vinNo, string makeModel, long policySummaryId, string nextLevelMappingId)
        {
            Coverages = coverages;
            VinNo = vinNo;
            MakeModel = makeModel;
            PolicySummaryId = policySummaryId;
            NextLevelMappingId = nextLevelMappingId;
        }
    }
}
