/*
 * Backs a filter editor for rapid discovery. The view model holds the current list of filter rows,
 * the chosen logical operand, and the option lists that each row's combo boxes draw from. Each
 * Filters instance is one row with its own selections, free text and remove button. Rows are added
 * to and removed from Filters.Value, whose ObservableCollection reports those edits to the list.
 */
using SeltaRio.Utility.CustomObjects;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.ViewModels.Collectors.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryFilterViewModel
    {
        public RapidDiscoveryFilterViewModel()
        {
            // Both layers are filled here, so the view starts with an empty row list rather than
            // null, and rows can be added without a null check.
            Filters = new NotifyObject<ObservableCollection<Filters>>();
            Filters.Value = new ObservableCollection<Filters>();
            // The wrapper exists, but it holds no operand until one is chosen or assigned.
            OperandSelected = new NotifyObject<ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>>();
        }

        public string NoFiltersText { get; set; }
        public ButtonObject AddFilterButton { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject ApplyButton { get; set; }
        public NotifyObject<ObservableCollection<Filters>> Filters { get; set; }
        public NotifyObject<ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>> OperandSelected { get; set; }
        /// <summary>
        /// The option lists and buttons are not created here; the combo boxes have no choices until
        /// the building code supplies them.
        /// </summary>
        public ObservableCollection<ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>> OperandValues { get; set; }
        public ObservableCollection<ComboBoxItemObject<RapidDiscoveryFilterField>> FieldValues { get; set; }
        public ObservableCollection<ComboBoxItemObject<RapidDiscoveryCondition>> ConditionValues { get; set; }
        /// <summary>
        /// Kept separate from ConditionValues so status rows can offer their own set of conditions
        /// of the same condition type.
        /// </summary>
        public ObservableCollection<ComboBoxItemObject<RapidDiscoveryCondition>> StatusConditionValues { get; set; }
        public ObservableCollection<ComboBoxItemObject<string>> StatusValues { get; set; }
    }

    public class Filters
    {
        public Filters(ComboBoxItemObject<RapidDiscoveryFilterField> fieldSelected, ComboBoxItemObject<RapidDiscoveryCondition> conditionSelected, ComboBoxItemObject<RapidDiscoveryCondition> statusConditionSelected, ComboBoxItemObject<string> statusSelected)
        {
            // Each row gets its own remove button object; no command or caption is assigned to it
            // here.
            RemoveFilterButton = new ButtonObject();
            FieldSelected = new NotifyObject<ComboBoxItemObject<RapidDiscoveryFilterField>>();
            // Each initial choice is stored in its own wrapper, so one selection can change later
            // without replacing the others.
            FieldSelected.Value = fieldSelected;
            ConditionSelected = new NotifyObject<ComboBoxItemObject<RapidDiscoveryCondition>>();
            ConditionSelected.Value = conditionSelected;
            StatusConditionSelected = new NotifyObject<ComboBoxItemObject<RapidDiscoveryCondition>>();
            StatusConditionSelected.Value = statusConditionSelected;
            StatusSelected = new NotifyObject<ComboBoxItemObject<string>>();
            StatusSelected.Value = statusSelected;
            // Free text has no constructor argument, so every new row starts with nothing typed.
            TextSelected = new NotifyObject<string>();
        }

        public ButtonObject RemoveFilterButton { get; set; }
        public NotifyObject<ComboBoxItemObject<RapidDiscoveryFilterField>> FieldSelected { get; set; }
        public NotifyObject<ComboBoxItemObject<RapidDiscoveryCondition>> ConditionSelected { get; set; }
        public NotifyObject<ComboBoxItemObject<RapidDiscoveryCondition>> StatusConditionSelected { get; set; }
        public NotifyObject<string> TextSelected { get; set; }
        public NotifyObject<ComboBoxItemObject<string>> StatusSelected { get; set; }
    }
}
