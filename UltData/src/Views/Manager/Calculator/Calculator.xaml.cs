using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace UltData.Views.Manager.Calculator
{
    using UltData.Enum;
    using UltData.Helper;
    using UltData.ViewModels.Manager.Calculator;
    using UltData.ViewModels.RecoverFromDevice;
    using UltData.ViewModels.Manager;
    using UltData.Views.Manager.Photo;
    

    /// <summary>
    /// Interaction logic for Calculator.xaml
    /// </summary>
    public partial class Calculator : UserControl
    {
         
        /// <summary>
        /// The DataContext is the shared CalculatorVM singleton.
        /// </summary>
        public Calculator()
        {
            InitializeComponent();
            DataContext = CalculatorVM.Instance;
        }

        /// <summary>
        /// Handles the CheckedChanged event of the GroupControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void GroupControl_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // 根据选择情况判断主界面的车频测按钮 是否全选 部分选择 或者 不选装

            // 找出Calculator
            DataModel calculatorResult = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Calculator);

            // ReSharper disable once InconsistentNaming
            int allSelectedCount = CalculatorVM.Instance.FilterList.Count(x => Equals(true, x.IsSelected));

            // ReSharper disable once InconsistentNaming
            int allUlSelectedCount = CalculatorVM.Instance.FilterList.Count(x => Equals(false, x.IsSelected));

            // ReSharper disable once InconsistentNaming
            int allCount = CalculatorVM.Instance.FilterList.Count;

            // This is checked before the unselected case, so an empty FilterList (all counts 0) is
            // reported as AllSelect. For example, 3 of 5 selected gives PartSelect.
            if (allSelectedCount == allCount)
            {
                calculatorResult.SelectedType = DataSelectedType.AllSelect;
            }
            else if (allUlSelectedCount == allCount)
            {
                calculatorResult.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                calculatorResult.SelectedType = DataSelectedType.PartSelect;
            }

            // The main screen's select-all state is refreshed only after this category's state has
            // been set above.
            ViewModels.Common.SelectAllSelecteCtlType();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model keeps a reference to the most recently loaded instance of this view.
            CalculatorVM.Instance._view = this;
        }
    }
}
