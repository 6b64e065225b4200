/*
 * Code-behind for a list of attachment categories. On load, and again on every language change, it
 * sets each category item's TypeName to a localized label chosen by its AttType. It also tells
 * single clicks from double clicks on an item's grid. A double click runs the DataContext view
 * model's SwitchToDataDisplayCommand for the clicked item, while SelectFileDirectory runs
 * SelectOrUnSelectCommand for the last clicked item only when no double click was recognized. The
 * click handlers share state through the counter, flag and current-item fields, and the Unloaded
 * handler removes the language subscription made in Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using AppService.Component;
using AppService.Core;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.Attachments;

namespace UltData.Views.Manager.Attachments
{
    /// <summary>
    /// AttachmentsView.xaml 的交互逻辑
    /// </summary>
    public partial class AttachmentsView : UserControl
    {
        /// <summary>
        /// Set in the Loaded handler and used by the Unloaded handler to detach the language
        /// handler, so Unloaded relies on Loaded having run first.
        /// </summary>
        private ILanguageService _languageSer;
        /// <summary>
        /// Clicks counted in the current 200 ms window: an odd value means a first click and an
        /// even value a second click. Both the timer tick and the double-click branch reset it to
        /// 0.
        /// </summary>
        int i;
        /// <summary>
        /// Becomes true once an even click is seen, and SelectFileDirectory skips selection while
        /// it is set. A timer tick clears it.
        /// </summary>
        bool hasDoubleClick;
        /// <summary>
        /// Item view model of the grid clicked most recently, read later by SelectFileDirectory.
        /// </summary>
        AttachmentsModelVM currentVM;

        public AttachmentsView()
        {
            InitializeComponent();
            // Removing each handler before adding it means it is attached at most once.
            Loaded -= AttachmentsView_Loaded;
            Loaded += AttachmentsView_Loaded;

            this.Unloaded -= AppDataTypeView_Unloaded;
            this.Unloaded += AppDataTypeView_Unloaded;
        }

        

        private void AttachmentsView_Loaded(object sender, RoutedEventArgs e)
        {
            // The language service comes from the IoC container, while the label strings below are
            // read through Components.LanSer.
            _languageSer = IoC.Get<ILanguageService>();
            if (_languageSer != null)
            {
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }

            

            // The guard checks Items but the loop enumerates ItemsSource, so each source object is
            // expected to be an AttachmentsModelVM. AttType values missing from the switch keep
            // their current TypeName.
            if (ic.Items != null && ic.Items.Count > 0)
            {
                foreach (var item in ic.ItemsSource)
                {
                    var att = item as AttachmentsModelVM;
                    switch (att.AttType)
                    {
                        case AttachmentsType.Photos:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Photos");
                            break;
                        case AttachmentsType.Videos:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Videos");
                            break;
                        case AttachmentsType.Audios:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Audios");
                            break;
                        case AttachmentsType.Documents:
                            // The Documents category takes its label from the
                            // ListView_Document_Phone key.
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Phone");
                            break;
                        case AttachmentsType.Others:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Others");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the mapping from the Loaded handler so the labels follow the newly chosen
        /// language.
        /// </summary>
        private void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            if (ic.Items != null && ic.Items.Count > 0)
            {
                foreach (var item in ic.ItemsSource)
                {
                    var att = item as AttachmentsModelVM;
                    switch (att.AttType)
                    {
                        case AttachmentsType.Photos:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Photos");
                            break;
                        case AttachmentsType.Videos:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Videos");
                            break;
                        case AttachmentsType.Audios:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Audios");
                            break;
                        case AttachmentsType.Documents:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Phone");
                            break;
                        case AttachmentsType.Others:
                            att.TypeName = Components.LanSer.GetString("ListView_Document_Others");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches Loaded, itself and the language handler, so none of them fires for this
        /// instance afterward.
        /// </summary>
        private void AppDataTypeView_Unloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= AttachmentsView_Loaded;
            this.Unloaded -= AppDataTypeView_Unloaded;
            _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
        }

        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Expects sender to be a Grid whose DataContext is the item's AttachmentsModelVM, and
            // the control's DataContext to be an AttachmentsVM.
            var grid = sender as Grid;
            var vm = this.DataContext as AttachmentsVM;
            var itemVM = grid.DataContext as AttachmentsModelVM;
            currentVM = itemVM;
            i++;
            // Each click starts its own 200 ms timer. If it ticks before a second click arrives,
            // it stops itself and resets the count and the flag, so the next click counts as a
            // first click again.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            timer.Tick += delegate (object s, EventArgs e1)
            {
                timer.IsEnabled = false;
                i = 0;
                hasDoubleClick = false;
            };
            timer.IsEnabled = true;
            // Example: the first click makes i 1, which is odd, so it only starts the timer. A
            // second click within 200 ms makes i 2, which is even, so it stops that click's timer,
            // resets i, sets the flag and switches to the data display for the item.
            if (i % 2 == 0)
            {
                timer.IsEnabled = false;
                i = 0;
                hasDoubleClick = true;
                vm.SwitchToDataDisplayCommand.Execute(itemVM);
            }
        }

        private void SelectFileDirectory()
        {
            // Selection toggles only for a click that was not recognized as part of a double
            // click, using the item stored by the last mouse-down.
            if (!hasDoubleClick)
            {
                var vm = this.DataContext as AttachmentsVM;
                vm.SelectOrUnSelectCommand.Execute(currentVM);
            }
        }
    }
}
