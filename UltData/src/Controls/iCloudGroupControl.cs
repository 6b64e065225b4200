/*
 * Extends GroupControl for iCloud files. After each check change, it recomputes the three-state
 * check of every filter in the iCloud attachments list, then the selection state of the iCloud
 * data type entry. While loaded, it also sets IsAllChecked from bool messages sent under the
 * iCloudGroupControlCheckedAll token.
 */
using System.Linq;
using System.Windows;
using TS.ControlLibV2.Controls;
using TS.MvvmLight.Messaging;
using UltData.Enum;
using UltData.Model;
using UltData.ViewModels;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Manager;
using UltData.Views.RecoverFromiCloud;

namespace UltData.Controls
{
    public class iCloudGroupControl : GroupControl
    {
        protected override void OnLoaded()
        {
            base.OnLoaded();
            Messenger.Default.Register<bool>(this, "iCloudGroupControlCheckedAll", b =>
            {
                IsAllChecked = b;
            }, true);
        }

        protected override void OnUnLoaded()
        {
            base.OnUnLoaded();
            // Removes every bool message registration of this control, whatever the token.
            Messenger.Default.Unregister<bool>(this);
        }

        protected override void OnGroupsChanged(object newValue, object oldValue)
        {
            base.OnGroupsChanged(newValue, oldValue);
            // New groups also refresh the all-checked state.
            UpdateAllGroupChecked();
        }

        protected override void ExcuteCheckGroupCallback()
        {
            base.ExcuteCheckGroupCallback();
            UpdateLeftList();
        }

        protected override void ExcuteCheckCallback()
        {
            base.ExcuteCheckCallback();
            UpdateLeftList();
        }

        private void UpdateLeftList()
        {
            var item = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType.Equals(DataManageType.iCloud));
            var ic = ViewModels.Manager.Attachments.AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType.Equals(FileMediaType.iCloud));
            foreach (var mediaItem in ic.FilterList)
            {
                var list = new System.Collections.Generic.List<bool?>();
                foreach (var filterItemvm in mediaItem.ItemsFilter)
                {
                    var filterItem = filterItemvm as ViewModels.Manager.Attachments.iCloudFileModel;
                    if (filterItem != null)
                    {
                        list.Add(filterItem.IsSelected);
                    }
                }
                // The distinct values give the filter's state. [true, true] becomes checked,
                // [true, false] becomes null (partly checked), and no file items becomes
                // unchecked; a single false or null value also gives unchecked.
                list = list.Distinct().ToList();

                if (Equals(0, list.Count))
                {
                    mediaItem.IsChecked = false;
                }
                else if (Equals(1, list.Count))
                {
                    mediaItem.IsChecked = Equals(true, list.First()) ? true : false;
                }
                else
                {
                    mediaItem.IsChecked = null;
                }
            }
            var allcount = ic.FilterList.Count();
            var checkcount = ic.FilterList.Count(x => x.IsChecked == true);

            var uncheck = ic.FilterList.Count(x => x.IsChecked == false);
            // An empty filter list counts as all selected, because 0 checked equals 0 in all.
            if (checkcount == allcount)
            {
                item.SelectedType = DataSelectedType.AllSelect;
            }
            else if (uncheck == allcount)
            {
                item.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                item.SelectedType = DataSelectedType.PartSelect;
            }
            Common.SelectAllSelecteCtlType();
        }
    }
}
