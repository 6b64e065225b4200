/*
 * Shows files in a WPF ListBox and previews the selected one in a separate Content area, reporting
 * load state, errors and timing through routed events. Any selection change, by mouse, keyboard or
 * the Prev/Next commands, runs Switch. Switch clears Content and State on the UI thread, waits
 * Sleep milliseconds on a pool thread, then goes back to the dispatcher to run Verify. Verify lets
 * ContentChanging handlers veto the item, checks extension and size limits and writes the outcome
 * into the read-only Error property; Content is set only when Error stays None. Later calls to
 * LoadResultCmd or TimeoutCmd set State or Error and raise PreviewResult with the milliseconds
 * measured by the shared stopwatch.
 */
namespace CYSAREX.Preview.Controls
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    using TS.MvvmLight.Command;
    using TS.ControlLibV2.Enums;
    using CYSAREX.Preview.Commands;
    using CYSAREX.Preview.Enums;
    using CYSAREX.Preview.EventArgs;
    using CYSAREX.Preview.Interfaces;
    using CYSAREX.Preview.Selectors.DataTemplateSelectors;

    /// <summary>
    ///   文件预览(ListBox)
    /// </summary>
    public class Preview : ListBox
    {
        /// <summary>
        ///   选中改变事件
        /// </summary>
        public static RoutedEvent CheckedChangedEvent = EventManager.RegisterRoutedEvent("CheckedChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Preview));

        /// <summary>
        ///   选中改变事件
        /// </summary>
        public event RoutedEventHandler CheckedChanged
        {
            // CheckedChanged is a Direct routed event, so it does not bubble and handlers must be
            // attached to this control itself. Checked_Click raises it with the command parameter
            // as the event source.
            add => AddHandler(CheckedChangedEvent, value);
            remove => RemoveHandler(CheckedChangedEvent, value);
        }

        /// <summary>
        ///   显示登记事件
        /// </summary>
        public static RoutedEvent ShowRegisteredEvent = EventManager.RegisterRoutedEvent("ShowRegistered", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Preview));

        /// <summary>
        ///   显示登记事件
        /// </summary>
        public event RoutedEventHandler ShowRegistered
        {
            // Only ShowRegistered_Click raises ShowRegistered, with this control as the source,
            // just before IsShowRegistered is forced to true.
            add => AddHandler(ShowRegisteredEvent, value);
            remove => RemoveHandler(ShowRegisteredEvent, value);
        }

        /// <summary>
        ///   状态改变通知
        /// </summary>
        public static RoutedEvent StateChangedEvent = EventManager.RegisterRoutedEvent("StateChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Preview));

        /// <summary>
        ///   状态改变通知
        /// </summary>
        public event RoutedEventHandler StateChanged
        {
            // OnStateChanged raises StateChanged without data; read State for the new value. A
            // dependency property callback runs only when the value really changes, so resetting
            // State to Normal while it is already Normal raises nothing.
            add => AddHandler(StateChangedEvent, value);
            remove => RemoveHandler(StateChangedEvent, value);
        }

        /// <summary>
        ///   预览结果
        /// </summary>
        public static RoutedEvent PreviewResultEvent = EventManager.RegisterRoutedEvent("PreviewResult", RoutingStrategy.Direct, typeof(PreviewResultEventHandler), typeof(Preview));

        /// <summary>
        ///   预览结果
        /// </summary>
        public event PreviewResultEventHandler PreviewResult
        {
            // PreviewResult is raised in three places: OnStateChanged for Loaded or LoadFail,
            // Timeout_Click, and each rejecting branch of Verify. Each carries the item, the
            // state, the error kind and the elapsed milliseconds read from the shared stopwatch
            // _take.
            add => AddHandler(PreviewResultEvent, value);
            remove => RemoveHandler(PreviewResultEvent, value);
        }

        /// <summary>
        ///   预览结果事件处理器
        /// </summary>
        /// <param name="sender"> 事件对象 </param>
        /// <param name="e"> 事件数据 </param>
        public delegate void PreviewResultEventHandler(object sender, PreviewResultEventArgs e);

        /// <summary>
        ///   预览内容切换前(处理者可准备文件, 或置错误拦下预览)
        /// </summary>
        public event EventHandler<ContentChangingEventArgs> ContentChanging;

        /// <summary>
        ///   用于记录加载文档的时间
        /// </summary>
        private Stopwatch _take = Stopwatch.StartNew();

        /// <summary>
        ///   文件格式
        /// </summary>
        private ConcurrentDictionary<FileType, List<string>> _fileTypes = new ConcurrentDictionary<FileType, List<string>>
                                                                          {
                                                                              [FileType.Image] = new List<string>
                                                                                                 {
                                                                                                     ".jpg",
                                                                                                     ".jpeg",
                                                                                                     ".png",
                                                                                                     ".bmp",
                                                                                                     ".ico",
                                                                                                     ".tif",
                                                                                                     ".tiff",
                                                                                                     ".gif",
                                                                                                     ".svg",
                                                                                                     ".wdp",
                                                                                                     ".arw",
                                                                                                     ".cr2",
                                                                                                     ".cr3",
                                                                                                     ".erf",
                                                                                                     ".nef",
                                                                                                     ".pef",
                                                                                                     ".orf",
                                                                                                     ".raw",
                                                                                                     ".srw",
                                                                                                     ".crw",
                                                                                                     ".raf",
                                                                                                     ".dng",
                                                                                                     ".mos",
                                                                                                     ".kdc",
                                                                                                     ".dcr",
                                                                                                     ".webp",
                                                                                                     ".psd",
                                                                                                     ".heic"
                                                                                                 },
                                                                              [FileType.Document] = new List<string>
                                                                                                    {
                                                                                                        ".doc",
                                                                                                        ".docx",
                                                                                                        ".docm",
                                                                                                        ".dotm",
                                                                                                        ".ppt",
                                                                                                        ".pptx",
                                                                                                        ".potm",
                                                                                                        ".pptm",
                                                                                                        ".xls",
                                                                                                        ".xlsx",
                                                                                                        ".xlsm",
                                                                                                        ".xltm",
                                                                                                        ".xml",
                                                                                                        ".csv",
                                                                                                        ".rtf",
                                                                                                        ".txt",
                                                                                                        ".pdf"
                                                                                                    }
                                                                          };

        /// <summary>
        ///   静态构造方法(默认样式取 Themes/Generic.xaml 中的 Preview 样式)
        /// </summary>
        static Preview()
            => DefaultStyleKeyProperty.OverrideMetadata(typeof(Preview), new FrameworkPropertyMetadata(typeof(Preview)));

        /// <summary>
        ///   构造方法
        /// </summary>
        public Preview()
        {
            // Each template selector is handed this control through its _preview field. The list
            // selector goes into the inherited ItemTemplateSelector and the content selector into
            // this class's own dependency property, so assigning either property later replaces
            // these defaults.
            ItemTemplateSelector = new PreviewListDataTemplateSelector
                                   {
                                       _preview = this
                                   };

            // This default selector sits in PreviewContentDataTemplateSelectorProperty as a local
            // value, so a style setter for that property will not override it.
            PreviewContentDataTemplateSelector = new PreviewContentDataTemplateSelector
                                                 {
                                                     _preview = this
                                                 };

            // The commands are stored as local dependency-property values. By WPF value
            // precedence, style setters for PrevCmd, NextCmd and the others therefore cannot
            // replace them; only a direct assignment or a binding set on the property can.
            PrevCmd = new RelayCommand(Prev_Click);
            NextCmd = new RelayCommand(Next_Click);
            ShowRegisteredCmd = new RelayCommand(ShowRegistered_Click);
            TimeoutCmd = new RelayCommand(Timeout_Click);
            // LoadResultCmd is the only command that takes a parameter, the FileLoadedState passed
            // on to LoadResult_Click.
            LoadResultCmd = new RelayCommand<FileLoadedState>(LoadResult_Click);

            // ControlCommand.Checked is handled by a command binding. When that routed command is
            // executed on an element inside this control, it routes up to here and comes out as
            // the CheckedChanged routed event.
            CommandBindings.Add(new CommandBinding(ControlCommand.Checked, Checked_Click));
        }

        /// <summary>
        ///   选中事件
        /// </summary>
        /// <param name="sender"> 事件的发起者 </param>
        /// <param name="e"> 执行的命令数据 </param>
        private void Checked_Click(object sender, ExecutedRoutedEventArgs e)
            => RaiseEvent(new RoutedEventArgs(CheckedChangedEvent, e.Parameter));

        /// <summary>
        ///   项目本身是否是它自己的 <see cref="PreviewItem" /> (防止不是预览的项插入到集合中)
        /// </summary>
        /// <param name="item"> 项目实例 </param>
        /// <returns> 如果是“是” a <see cref="PreviewItem" /> 它自己 </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
            => item is PreviewItem;

        /// <summary>
        ///   获取项目容器
        /// </summary>
        /// <returns> 容器实例 </returns>
        protected override DependencyObject GetContainerForItemOverride()
            => new PreviewItem
               {
                   Width = ItemSize.Width,
                   Height = ItemSize.Height,
                   Margin = ItemMargin
               };

        /// <summary>
        ///   切换预览项目
        /// </summary>
        /// <param name="e"> Arg </param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // The base call raises the public SelectionChanged event before the preview switch
            // starts.
            base.OnSelectionChanged(e);

            // SelectedItem is null when the selection is cleared. Switch then still clears Content
            // and resets State, but Verify does not run.
            Switch(SelectedItem);
        }

        /// <summary>
        ///   是否支持(预览内容是否支持, 图片,文件只做检查)
        /// </summary>
        /// <param name="type"> 类型 </param>
        /// <param name="path"> 文件路径 </param>
        protected virtual bool IsSupport(FileType type, string path, string fileName)
        {
            // Only Image and Document types are checked against the _fileTypes lists. Every other
            // FileType returns true without any extension check.
            if (Equals(FileType.Image, type) || Equals(FileType.Document, type))
            {
                // The extension is taken from the path and lowercased before lookup, so
                // "photo.JPG" yields ".jpg" and matches the Image list.
                var ext = System.IO.Path.GetExtension(path).ToLower();

                // The lookup uses the list for the item's own type, and the lists do not overlap.
                // A ".png" file whose Type is Document is therefore rejected even though ".png" is
                // a known image extension.
                if (!string.IsNullOrEmpty(ext) && _fileTypes[type].Contains(ext))
                    return true;

                // The fallback to the display file name covers paths without a usable extension.
                // Example: path "C:\cache\1234" gives "" and fails the first test, while fileName
                // "report.PDF" gives ".pdf", which is in the Document list, so the method returns
                // true.
                ext = System.IO.Path.GetExtension(fileName).ToLower();

                if (!string.IsNullOrEmpty(ext) && _fileTypes[type].Contains(ext))
                    return true;

                // Neither extension matched, so Verify sets Error to UnsupportedFormats and raises
                // a LoadFail PreviewResult.
                return false;
            }

            return true;
        }

        #region Properties

        #region Content Property

        /// <summary>
        ///   内容
        /// </summary>
        public static readonly DependencyProperty ContentProperty = Register<object>(nameof(Content), null);

        /// <summary>
        ///   内容(预览项目, Border包含的0项目)
        /// </summary>
        public object Content
        {
            // Switch assigns Content the selected object as it came, either a PreviewItem or an
            // IPreview, and only after Verify leaves Error at None. Content stays null while a
            // switch is pending or after an item is rejected, and LoadResult_Click ignores results
            // while it is null.
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        #endregion

        #region Direction Property

        /// <summary>
        ///   方向
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = Register(nameof(Direction), FlowDirection.LeftToRight);

        /// <summary>
        ///   方向
        /// </summary>
        public FlowDirection Direction
        {
            get => (FlowDirection)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        #endregion

        #region CornerRadius Property

        /// <summary>
        ///   圆角
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = Register(nameof(CornerRadius), new CornerRadius());

        /// <summary>
        ///   圆角
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        #endregion

        #region Sleep Property

        /// <summary>
        ///   挂起时间(切换时挂起, 防止点击切换),单位毫秒, 默认不挂起(0)
        /// </summary>
        public static readonly DependencyProperty SleepProperty = Register(nameof(Sleep), 0);

        /// <summary>
        ///   挂起时间(切换时挂起, 防止点击切换)
        /// </summary>
        public int Sleep
        {
            // Switch reads Sleep on the UI thread before starting its background task. The same
            // value serves as the wait time and, minus 100, as the threshold that drops a
            // superseded switch.
            get => (int)GetValue(SleepProperty);
            set => SetValue(SleepProperty, value);
        }

        #endregion

        #region IsRegistered Property

        /// <summary>
        ///   是否已登记(表示不需要检查是否登记)
        /// </summary>
        public static readonly DependencyProperty IsRegisteredProperty = Register(nameof(IsRegistered), false, OnIsRegisteredChanged);

        /// <summary>
        ///   是否已登记(表示不需要检查是否登记)
        /// </summary>
        public bool IsRegistered
        {
            // Verify reads IsRegistered after an item passes its checks. Its change callback also
            // writes the inverse into IsShowRegistered.
            get => (bool)GetValue(IsRegisteredProperty);
            set => SetValue(IsRegisteredProperty, value);
        }

        /// <summary>
        ///   值己更改
        /// </summary>
        /// <param name="d"> 依赖属性所有者 </param>
        /// <param name="e"> 包含与先前存储的属性值相比有关更改的信息。 </param>
        private static void OnIsRegisteredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // IsShowRegistered always takes the opposite of the new value. Setting IsRegistered to
            // false shows the registration flag at once, even before any item is verified. Because
            // the callback runs only on an actual change, the initial default false leaves
            // IsShowRegistered at its own default false.
            if (d is Preview preview)
                if (e.NewValue is bool value)
                    preview.SetValue(IsShowRegisteredPropertyKey, !value);
        }

        #endregion

        #region MaxPlayDuration Property

        /// <summary>
        ///   音视频文件最大播放时间(0为无限制, 单位是秒)
        /// </summary>
        public static readonly DependencyProperty MaxPlayDurationProperty = Register(nameof(MaxPlayDuration), 0L);

        /// <summary>
        ///   音视频文件最大播放时间(0为无限制, 单位是秒)
        /// </summary>
        public long MaxPlayDuration
        {
            get => (long)GetValue(MaxPlayDurationProperty);
            set => SetValue(MaxPlayDurationProperty, value);
        }

        #endregion

        #region IsShowRegistered Property

        /// <summary>
        ///   禁止显示(防止枚举变量未保存值为默认0值,导致显示出来)
        /// </summary>
        private static readonly DependencyPropertyKey IsShowRegisteredPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsShowRegistered), typeof(bool), typeof(Preview), new PropertyMetadata(false));

        /// <summary>
        ///   禁止显示(防止枚举变量未保存值为默认0值,导致显示出来)
        /// </summary>
        public static DependencyProperty IsShowRegisteredProperty = IsShowRegisteredPropertyKey.DependencyProperty;

        /// <summary>
        ///   是否显示登记(预览需要登记(IsRegistered = false)时通知客户端是否需要显示登记)
        /// </summary>
        public bool IsShowRegistered
        {
            // IsShowRegistered is written only inside the class through
            // IsShowRegisteredPropertyKey. Switch sets it false before verifying, Verify sets it
            // true for an unregistered control, ShowRegistered_Click forces it true, and
            // OnIsRegisteredChanged mirrors IsRegistered.
            get => (bool)GetValue(IsShowRegisteredProperty);
        }

        #endregion

        #region PreviewListImageTemplate Property

        /// <summary>
        ///   预览列表中的图片项目
        /// </summary>
        public static readonly DependencyProperty PreviewListImageTemplateProperty = Register<DataTemplate>(nameof(PreviewListImageTemplate), null);

        /// <summary>
        ///   预览列表中的图片项目
        /// </summary>
        public DataTemplate PreviewListImageTemplate
        {
            get => (DataTemplate)GetValue(PreviewListImageTemplateProperty);
            set => SetValue(PreviewListImageTemplateProperty, value);
        }

        #endregion

        #region PreviewListAudioTemplate Property

        /// <summary>
        ///   预览列表中的音频项目
        /// </summary>
        public static readonly DependencyProperty PreviewListAudioTemplateProperty = Register<DataTemplate>(nameof(PreviewListAudioTemplate), null);

        /// <summary>
        ///   预览列表中的音频项目
        /// </summary>
        public DataTemplate PreviewListAudioTemplate
        {
            get => (DataTemplate)GetValue(PreviewListAudioTemplateProperty);
            set => SetValue(PreviewListAudioTemplateProperty, value);
        }

        #endregion

        #region PreviewListVideoTemplate Property

        /// <summary>
        ///   预览列表中的视频项目
        /// </summary>
        public static readonly DependencyProperty PreviewListVideoTemplateProperty = Register<DataTemplate>(nameof(PreviewListVideoTemplate), null);

        /// <summary>
        ///   预览列表中的视频项目
        /// </summary>
        public DataTemplate PreviewListVideoTemplate
        {
            get => (DataTemplate)GetValue(PreviewListVideoTemplateProperty);
            set => SetValue(PreviewListVideoTemplateProperty, value);
        }

        #endregion

        #region PreviewListDocumentTemplate Property

        /// <summary>
        ///   预览列表中的文档项目
        /// </summary>
        public static readonly DependencyProperty PreviewListDocumentTemplateProperty = Register<DataTemplate>(nameof(PreviewListDocumentTemplate), null);

        /// <summary>
        ///   预览列表中的文档项目
        /// </summary>
        public DataTemplate PreviewListDocumentTemplate
        {
            get => (DataTemplate)GetValue(PreviewListDocumentTemplateProperty);
            set => SetValue(PreviewListDocumentTemplateProperty, value);
        }

        #endregion

        #region ItemSize Property

        /// <summary>
        ///   项目大小
        /// </summary>
        public static readonly DependencyProperty ItemSizeProperty = Register(nameof(ItemSize), new Size());

        /// <summary>
        ///   项目大小
        /// </summary>
        public Size ItemSize
        {
            // GetContainerForItemOverride copies ItemSize into each new container once, so a later
            // change reaches only containers generated afterwards. With the default empty Size,
            // containers get Width and Height of 0.
            get => (Size)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        #endregion

        #region ItemMargin Property

        /// <summary>
        ///   项目边框
        /// </summary>
        public static readonly DependencyProperty ItemMarginProperty = Register(nameof(ItemMargin), new Thickness());

        /// <summary>
        ///   项目边框
        /// </summary>
        public Thickness ItemMargin
        {
            // ItemMargin is copied into each container when it is created, just like ItemSize, so
            // existing containers keep the old margin.
            get => (Thickness)GetValue(ItemMarginProperty);
            set => SetValue(ItemMarginProperty, value);
        }

        #endregion

        #region ItemCornerRadius Property

        /// <summary>
        ///   项目圆角
        /// </summary>
        public static readonly DependencyProperty ItemCornerRadiusProperty = Register(nameof(ItemCornerRadius), new CornerRadius());

        /// <summary>
        ///   项目圆角
        /// </summary>
        public CornerRadius ItemCornerRadius
        {
            get => (CornerRadius)GetValue(ItemCornerRadiusProperty);
            set => SetValue(ItemCornerRadiusProperty, value);
        }

        #endregion

        #region PreviewContentDataTemplateSelector Property

        /// <summary>
        ///   预览内容项的模板选择器
        /// </summary>
        public static readonly DependencyProperty PreviewContentDataTemplateSelectorProperty = Register<DataTemplateSelector>(nameof(PreviewContentDataTemplateSelector), null);

        /// <summary>
        ///   预览内容项的模板选择器
        /// </summary>
        public DataTemplateSelector PreviewContentDataTemplateSelector
        {
            // The constructor fills this with a PreviewContentDataTemplateSelector that holds a
            // reference back to this control.
            get => (DataTemplateSelector)GetValue(PreviewContentDataTemplateSelectorProperty);
            set => SetValue(PreviewContentDataTemplateSelectorProperty, value);
        }

        #endregion

        #region PreviewContentImageTemplate Property

        /// <summary>
        ///   预览内容中的图片项目
        /// </summary>
        public static readonly DependencyProperty PreviewContentImageTemplateProperty = Register<DataTemplate>(nameof(PreviewContentImageTemplate), null);

        /// <summary>
        ///   预览内容中的图片项目
        /// </summary>
        public DataTemplate PreviewContentImageTemplate
        {
            get => (DataTemplate)GetValue(PreviewContentImageTemplateProperty);
            set => SetValue(PreviewContentImageTemplateProperty, value);
        }

        #endregion

        #region PreviewContentAudioTemplate Property

        /// <summary>
        ///   预览内容中的音频项目
        /// </summary>
        public static readonly DependencyProperty PreviewContentAudioTemplateProperty = Register<DataTemplate>(nameof(PreviewContentAudioTemplate), null);

        /// <summary>
        ///   预览内容中的音频项目
        /// </summary>
        public DataTemplate PreviewContentAudioTemplate
        {
            get => (DataTemplate)GetValue(PreviewContentAudioTemplateProperty);
            set => SetValue(PreviewContentAudioTemplateProperty, value);
        }

        #endregion

        #region PreviewContentVideoTemplate Property

        /// <summary>
        ///   预览内容中的视频项目
        /// </summary>
        public static readonly DependencyProperty PreviewContentVideoTemplateProperty = Register<DataTemplate>(nameof(PreviewContentVideoTemplate), null);

        /// <summary>
        ///   预览内容中的视频项目
        /// </summary>
        public DataTemplate PreviewContentVideoTemplate
        {
            get => (DataTemplate)GetValue(PreviewContentVideoTemplateProperty);
            set => SetValue(PreviewContentVideoTemplateProperty, value);
        }

        #endregion

        #region PreviewContentDocumentTemplate Property

        /// <summary>
        ///   预览内容中的文档项目
        /// </summary>
        public static readonly DependencyProperty PreviewContentDocumentTemplateProperty = Register<DataTemplate>(nameof(PreviewContentDocumentTemplate), null);

        /// <summary>
        ///   预览内容中的文档项目
        /// </summary>
        public DataTemplate PreviewContentDocumentTemplate
        {
            get => (DataTemplate)GetValue(PreviewContentDocumentTemplateProperty);
            set => SetValue(PreviewContentDocumentTemplateProperty, value);
        }

        #endregion

        #region LoadingTemplate Property

        /// <summary>
        ///   正在加载...
        /// </summary>
        public static readonly DependencyProperty LoadingTemplateProperty = Register<DataTemplate>(nameof(LoadingTemplate), null);

        /// <summary>
        ///   正在加载
        /// </summary>
        public DataTemplate LoadingTemplate
        {
            get => (DataTemplate)GetValue(LoadingTemplateProperty);
            set => SetValue(LoadingTemplateProperty, value);
        }

        #endregion

        #region FailTemplate Property

        /// <summary>
        ///   加载失败...
        /// </summary>
        public static readonly DependencyProperty FailTemplateProperty = Register<DataTemplate>(nameof(FailTemplate), null);

        /// <summary>
        ///   加载失败
        /// </summary>
        public DataTemplate FailTemplate
        {
            get => (DataTemplate)GetValue(FailTemplateProperty);
            set => SetValue(FailTemplateProperty, value);
        }

        #endregion

        #region TimeoutTemplate Property

        /// <summary>
        ///   预览超时 ...
        /// </summary>
        public static readonly DependencyProperty TimeoutTemplateProperty = Register<DataTemplate>(nameof(TimeoutTemplate), null);

        /// <summary>
        ///   预览超时
        /// </summary>
        public DataTemplate TimeoutTemplate
        {
            get => (DataTemplate)GetValue(TimeoutTemplateProperty);
            set => SetValue(TimeoutTemplateProperty, value);
        }

        #endregion

        #region MaxSizeTemplate Property

        /// <summary>
        ///   内容文件超大 ...
        /// </summary>
        public static readonly DependencyProperty MaxSizeTemplateProperty = Register<DataTemplate>(nameof(MaxSizeTemplate), null);

        /// <summary>
        ///   内容文件超大
        /// </summary>
        public DataTemplate MaxSizeTemplate
        {
            get => (DataTemplate)GetValue(MaxSizeTemplateProperty);
            set => SetValue(MaxSizeTemplateProperty, value);
        }

        #endregion

        #region UnsupportedFormatsTemplate Property

        /// <summary>
        ///   加载了不支持的格式 ...
        /// </summary>
        public static readonly DependencyProperty UnsupportedFormatsTemplateProperty = Register<DataTemplate>(nameof(UnsupportedFormatsTemplate), null);

        /// <summary>
        ///   加载了不支持的格式
        /// </summary>
        public DataTemplate UnsupportedFormatsTemplate
        {
            get => (DataTemplate)GetValue(UnsupportedFormatsTemplateProperty);
            set => SetValue(UnsupportedFormatsTemplateProperty, value);
        }

        #endregion

        #region PayTemplate Property

        /// <summary>
        ///   支付模块 ...
        /// </summary>
        public static readonly DependencyProperty PayTemplateProperty = Register<DataTemplate>(nameof(PayTemplate), null);

        /// <summary>
        ///   支付模块
        /// </summary>
        public DataTemplate PayTemplate
        {
            get => (DataTemplate)GetValue(PayTemplateProperty);
            set => SetValue(PayTemplateProperty, value);
        }

        #endregion

        #region State Property

        /// <summary>
        ///   状态(只读)
        /// </summary>
        private static readonly DependencyPropertyKey StatePropertyKey = DependencyProperty.RegisterReadOnly(nameof(State), typeof(FileLoadedState), typeof(Preview), new PropertyMetadata(FileLoadedState.Normal, OnStateChanged));

        /// <summary>
        ///   状态(只读)
        /// </summary>
        public static DependencyProperty StateProperty = StatePropertyKey.DependencyProperty;

        /// <summary>
        ///   状态
        /// </summary>
        public FileLoadedState State
        {
            // State changes only through StatePropertyKey. Switch resets it to Normal, and
            // LoadResult_Click sets whatever state is reported while Content is non-null.
            get => (FileLoadedState)GetValue(StateProperty);
        }

        /// <summary>
        ///   状态改变
        /// </summary>
        /// <param name="d"> 依赖属性所有者 </param>
        /// <param name="e"> 包含与先前存储的属性值相比有关更改的信息。 </param>
        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This callback runs only when State actually takes a different value.
            if (d is Preview preview)
            {
                // StateChanged is raised on every transition, including the reset to Normal, and
                // always before any PreviewResult for the same change.
                preview.RaiseEvent(new RoutedEventArgs(StateChangedEvent)); // 通知(状态发生了改变)

                // PreviewResult is raised here only for Loaded or LoadFail, and only when
                // SelectedItem itself implements IPreview; items held as PreviewItem containers
                // produce no event here. The error kind is always None. The elapsed time counts
                // from the stopwatch restart in Switch, so Sleep 300 plus a 900 ms load reports
                // about 1200.
                if (e.NewValue is FileLoadedState state)
                    if (state == FileLoadedState.Loaded || state == FileLoadedState.LoadFail) // 加载完成或失败(加载本地文件报错也会进入此状态)
                        if (preview.SelectedItem is IPreview p) // 预览结果事件
                            preview.RaiseEvent(new PreviewResultEventArgs(PreviewResultEvent, p, state, PreviewErrorType.None, preview._take.ElapsedMilliseconds));
            }
        }

        #endregion

        #region Error Property

        /// <summary>
        ///   预览错误信息
        /// </summary>
        private static readonly DependencyPropertyKey ErrorPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Error), typeof(PreviewErrorType), typeof(Preview), new PropertyMetadata(PreviewErrorType.None));

        /// <summary>
        ///   预览错误信息
        /// </summary>
        public static DependencyProperty ErrorProperty = ErrorPropertyKey.DependencyProperty;

        /// <summary>
        ///   预览错误信息
        /// </summary>
        public PreviewErrorType Error
        {
            // Only Verify and Timeout_Click write Error. Switch does not reset it, so between a
            // selection change and the following Verify it still holds the previous item's
            // outcome.
            get => (PreviewErrorType)GetValue(ErrorProperty);
        }

        #endregion

        #region ContentMargin Property

        /// <summary>
        ///   预览成功后内容项的边框
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty = Register(nameof(ContentMargin), new Thickness());

        /// <summary>
        ///   预览成功后内容项的边框
        /// </summary>
        public Thickness ContentMargin
        {
            get => (Thickness)GetValue(ContentMarginProperty);
            set => SetValue(ContentMarginProperty, value);
        }

        #endregion

        #region ContentCornerRadius Property

        /// <summary>
        ///   预览成功后内容项的圆角
        /// </summary>
        public static readonly DependencyProperty ContentCornerRadiusProperty = Register(nameof(ContentCornerRadius), new CornerRadius());

        /// <summary>
        ///   预览成功后内容项的圆角
        /// </summary>
        public CornerRadius ContentCornerRadius
        {
            get => (CornerRadius)GetValue(ContentCornerRadiusProperty);
            set => SetValue(ContentCornerRadiusProperty, value);
        }

        #endregion

        #region ContentBorderBrush Property

        /// <summary>
        ///   预览成功后内容项的边框色
        /// </summary>
        public static readonly DependencyProperty ContentBorderBrushProperty = Register<Brush>(nameof(ContentBorderBrush), null);

        /// <summary>
        ///   预览成功后内容项的边框色
        /// </summary>
        public Brush ContentBorderBrush
        {
            get => (Brush)GetValue(ContentBorderBrushProperty);
            set => SetValue(ContentBorderBrushProperty, value);
        }

        #endregion

        #region ContentBorderThickness Property

        /// <summary>
        ///   预览成功后内容项的边框粗细
        /// </summary>
        public static readonly DependencyProperty ContentBorderThicknessProperty = Register(nameof(ContentBorderThickness), new Thickness());

        /// <summary>
        ///   预览成功后内容项的边框粗细
        /// </summary>
        public Thickness ContentBorderThickness
        {
            get => (Thickness)GetValue(ContentBorderThicknessProperty);
            set => SetValue(ContentBorderThicknessProperty, value);
        }

        #endregion

        #region ContentBackground Property

        /// <summary>
        ///   预览成功后内容项的背景色
        /// </summary>
        public static readonly DependencyProperty ContentBackgroundProperty = Register<Brush>(nameof(ContentBackground), null);

        /// <summary>
        ///   预览成功后内容项的背景色
        /// </summary>
        public Brush ContentBackground
        {
            get => (Brush)GetValue(ContentBackgroundProperty);
            set => SetValue(ContentBackgroundProperty, value);
        }

        #endregion

        #region Timeout Property

        /// <summary>
        ///   非图片,音视频等载入超时秒数
        /// </summary>
        public static readonly DependencyProperty TimeoutProperty = Register(nameof(Timeout), 40);

        /// <summary>
        ///   非图片,音视频等载入超时秒数
        /// </summary>
        public int Timeout
        {
            get => (int)GetValue(TimeoutProperty);
            set => SetValue(TimeoutProperty, value);
        }

        #endregion

        #region MaxSize Property

        /// <summary>
        ///   文件大小限制(0为不限制)
        /// </summary>
        public static readonly DependencyProperty MaxSizeProperty = Register(nameof(MaxSize), 0);

        /// <summary>
        ///   文件大小限制(0为不限制)
        /// </summary>
        public int MaxSize
        {
            // GetFileSize turns MaxSize into a byte limit using FileSizeUnit. Zero or any negative
            // value disables the size check.
            get => (int)GetValue(MaxSizeProperty);
            set => SetValue(MaxSizeProperty, value);
        }

        #endregion

        #region FileSizeUnit Property

        /// <summary>
        ///   文件大小单位
        /// </summary>
        public static readonly DependencyProperty FileSizeUnitProperty = Register(nameof(FileSizeUnit), FileSizeUnit.MB);

        /// <summary>
        ///   文件大小单位
        /// </summary>
        public FileSizeUnit FileSizeUnit
        {
            // With the default MB unit, MaxSize 10 becomes a limit of 10 × 1024 × 1024 = 10485760.
            get => (FileSizeUnit)GetValue(FileSizeUnitProperty);
            set => SetValue(FileSizeUnitProperty, value);
        }

        #endregion

        #region PrevCmd Property

        /// <summary>
        ///   上一个预览
        /// </summary>
        public static readonly DependencyProperty PrevCmdProperty = Register<ICommand>(nameof(PrevCmd), null);

        /// <summary>
        ///   上一个预览
        /// </summary>
        public ICommand PrevCmd
        {
            get => (ICommand)GetValue(PrevCmdProperty);
            set => SetValue(PrevCmdProperty, value);
        }

        #endregion

        #region NextCmd Property

        /// <summary>
        ///   下一个预览
        /// </summary>
        public static readonly DependencyProperty NextCmdProperty = Register<ICommand>(nameof(NextCmd), null);

        /// <summary>
        ///   下一个预览
        /// </summary>
        public ICommand NextCmd
        {
            get => (ICommand)GetValue(NextCmdProperty);
            set => SetValue(NextCmdProperty, value);
        }

        #endregion

        #region ShowRegisteredCmd Property

        /// <summary>
        ///   显示登记
        /// </summary>
        public static readonly DependencyProperty ShowRegisteredCmdProperty = Register<ICommand>(nameof(ShowRegisteredCmd), null);

        /// <summary>
        ///   显示登记
        /// </summary>
        public ICommand ShowRegisteredCmd
        {
            get => (ICommand)GetValue(ShowRegisteredCmdProperty);
            set => SetValue(ShowRegisteredCmdProperty, value);
        }

        #endregion

        #region TimeoutCmd Property

        /// <summary>
        ///   预览超时
        /// </summary>
        public static readonly DependencyProperty TimeoutCmdProperty = Register<ICommand>(nameof(TimeoutCmd), null);

        /// <summary>
        ///   预览超时
        /// </summary>
        public ICommand TimeoutCmd
        {
            get => (ICommand)GetValue(TimeoutCmdProperty);
            set => SetValue(TimeoutCmdProperty, value);
        }

        #endregion

        #region LoadResultCmd Property

        /// <summary>
        ///   加载结果
        /// </summary>
        public static readonly DependencyProperty LoadResultCmdProperty = Register<ICommand>(nameof(LoadResultCmd), null);

        /// <summary>
        ///   加载结果
        /// </summary>
        public ICommand LoadResultCmd
        {
            get => (ICommand)GetValue(LoadResultCmdProperty);
            set => SetValue(LoadResultCmdProperty, value);
        }

        #endregion

        #endregion

        #region 注册

        /// <summary>
        ///   注册附加属性
        /// </summary>
        /// <param name="key"> 内部名称 </param>
        /// <param name="defaultValue"> 默认值 </param>
        /// <param name="propertyChangedCallback"> 值更改时调用的句柄 </param>
        /// <param name="coerceValueCallback"> 值被强制给定时调用的句柄 callback </param>
        /// <returns> 注册的依赖属性的一个标识符。 </returns>
        private static DependencyProperty Register<T>(string key, T defaultValue, PropertyChangedCallback propertyChangedCallback = null, CoerceValueCallback coerceValueCallback = null)
        {
            // Without a change callback the metadata holds only the default value. A coerce
            // callback passed without a change callback is not used.
            if (propertyChangedCallback is null)
                return DependencyProperty.Register(key, typeof(T), typeof(Preview), new PropertyMetadata(defaultValue));

            // Both callbacks are attached only when both are given; otherwise only the change
            // callback is.
            return coerceValueCallback is null
                       ? DependencyProperty.Register(key, typeof(T), typeof(Preview), new PropertyMetadata(defaultValue, propertyChangedCallback))
                       : DependencyProperty.Register(key, typeof(T), typeof(Preview), new PropertyMetadata(defaultValue, propertyChangedCallback, coerceValueCallback));
        }

        #endregion

        #region 内部实现

        /// <summary>
        ///   向上去一个(Commend=PrevCmd)
        /// </summary>
        private void Prev_Click()
        {
            // IndexOf returns -1 when nothing is selected.
            var idx = Items.IndexOf(SelectedItem);

            // At the first item, or with no selection (-1), Prev does nothing.
            if (idx <= 0)
                return;

            idx--;

            // Assigning SelectedItem fires a selection change, which runs OnSelectionChanged and
            // then Switch, so navigation needs no direct Switch call.
            SelectedItem = Items[idx];
        }

        /// <summary>
        ///   向下去一个(Commend=NextCmd)
        /// </summary>
        private void Next_Click()
        {
            // With no selection idx is -1, so in a three-item list the test -1 >= 2 fails and Next
            // selects item 0.
            var idx = Items.IndexOf(SelectedItem);

            // At the last item Next does nothing. In an empty list the test is -1 >= -1, which
            // also returns early.
            if (idx >= Items.Count - 1)
                return;

            idx++;

            // As in Prev_Click, the assignment alone starts the switch to the new item.
            SelectedItem = Items[idx];
        }

        /// <summary>
        ///   显示登记内容(Comment=ShowRegisteredCmd)
        /// </summary>
        private void ShowRegistered_Click()
        {
            // The event is raised before the flag changes, so handlers still see the old
            // IsShowRegistered value.
            RaiseEvent(new RoutedEventArgs(ShowRegisteredEvent, this));
            // When the flag is already true, no property change is signalled.
            SetValue(IsShowRegisteredPropertyKey, true);
        }

        /// <summary>
        ///   超时(Commend=TimeoutCmd)
        /// </summary>
        private void Timeout_Click()
        {
            // A timeout sets only Error; State and Content are left as they are.
            SetValue(ErrorPropertyKey, PreviewErrorType.Timeout);

            // The timeout is reported as LoadFail with error Timeout whatever State currently
            // holds. It is raised only when SelectedItem itself implements IPreview.
            if (SelectedItem is IPreview preview)
                RaiseEvent(new PreviewResultEventArgs(PreviewResultEvent, preview, FileLoadedState.LoadFail, PreviewErrorType.Timeout, _take.ElapsedMilliseconds));
        }

        /// <summary>
        ///   载入成功或失败(Commend=LoadResultCmd)
        /// </summary>
        /// <param name="state"> 值类型为 <see cref="FileLoadedState.Normal" /> , <see cref="FileLoadedState.Loaded" /> , <see cref="FileLoadedState.LoadFail" /> ,<see cref="FileLoadedState.UnSupport" /> . </param>
        private void LoadResult_Click(FileLoadedState state)
        {
            // A reported state is applied only while Content is set. Results arriving after Switch
            // cleared Content, during the wait or for an item Verify rejected, are dropped, and
            // OnStateChanged then raises nothing.
            if (Content != null)
                SetValue(StatePropertyKey, state);
        }

        /// <summary>
        ///   切换预览项目
        /// </summary>
        /// <param name="obj"> 预览项目(主要用户鼠标点击, 键盘切换项目,禁用后head按键快捷键)<para>① CYSAREX.Preview.Controls.PreviewItem</para><para>② T:CYSAREX.Preview.Interfaces.IPreview</para>
        /// </param>
        private void Switch(object obj)
        {
            // 如果想设置项目切换时挂起(防止鼠标点击切换过快)
            var sleep = Sleep;

            // 重置预览内容
            Content = null;

            // 设置状态为未预览
            SetValue(StatePropertyKey, FileLoadedState.Normal);

            // Sleep is copied to a local before Task.Run because dependency properties can only be
            // read on the dispatcher thread. Content is nulled and State reset synchronously, so
            // the old preview goes away at once. The pool thread restarts the shared _take and
            // sleeps. A newer switch restarting _take cuts the elapsed time, and the older task
            // quits. Example with Sleep 500: task A restarts at 0 ms, task B at 300 ms; A wakes at
            // 500 ms, sees 200 < 400 and returns; B wakes at 800 ms, sees 500 and goes on. With
            // Sleep below 100 the threshold is negative and no switch is dropped.
            Task.Run(() =>
                     {
                         // 此线程用于统计用途

                         // 设置挂起超时按钮，用于计时
                         _take.Restart();

                         // 挂起指定的时间, 代表预览的间隙时间
                         Thread.Sleep(sleep);

                         // 如果并没有那么长的挂起时间，说明用户来回切换，为防止切换时闪动请求不传递到客户端
                         if (_take.ElapsedMilliseconds < sleep - 100)
                             return;

                         // Task和UI交互
                         Dispatcher.Invoke(() =>
                                           {
                                               // 禁止显示
                                               SetValue(IsShowRegisteredPropertyKey, false);

                                               // A PreviewItem is verified through its DataContext
                                               // when that implements IPreview. A bare IPreview is
                                               // verified directly. For null or any other object
                                               // Verify is skipped.
                                               if (obj is PreviewItem previewItem)
                                               {
                                                   // A PreviewItem whose DataContext is not an IPreview
                                                   // is not verified, so Error keeps its previous
                                                   // value.
                                                   if (previewItem.DataContext is IPreview preview)
                                                       Verify(preview);
                                               }
                                               else if (obj is IPreview p)
                                                   Verify(p);

                                               // Content is set only when Error is None after this
                                               // pass. Dispatcher.Invoke blocks the pool thread
                                               // until this delegate has finished.
                                               if (Equals(PreviewErrorType.None, Error))
                                                   Content = obj;
                                           });
                     });
        }

        /// <summary>
        ///   预览验证
        /// </summary>
        /// <param name="preview"> IPreview </param>
        private void Verify(IPreview preview)
        {
            // ContentChanging is a plain CLR event invoked synchronously on the UI thread.
            // Handlers can prepare the file or mark the args as failed before any built-in check
            // runs.
            var changing = new ContentChangingEventArgs(preview);
            ContentChanging?.Invoke(this, changing);

            // A veto sets Error to the handler's error, reports LoadFail with that error, and
            // skips all further checks. IsShowRegistered then stays false, as Switch set it.
            if (changing.IsError)
            {
                SetValue(ErrorPropertyKey, changing.Error);
                RaiseEvent(new PreviewResultEventArgs(PreviewResultEvent, preview, FileLoadedState.LoadFail, changing.Error, _take.ElapsedMilliseconds));
                return;
            }

            // 视频和音频不需要检查
            if (!IsSupport(preview.Type, preview.Path, preview.FileName))
            {
                // IsSupport rejects only Image and Document items with unlisted extensions, so
                // other types never get this error.
                SetValue(ErrorPropertyKey, PreviewErrorType.UnsupportedFormats);
                RaiseEvent(new PreviewResultEventArgs(PreviewResultEvent, preview, FileLoadedState.LoadFail, PreviewErrorType.UnsupportedFormats, _take.ElapsedMilliseconds));
                return;
            }

            // GetFileSize returns the limit converted from MaxSize and FileSizeUnit, or 0 when
            // there is no limit.
            var fileSize = GetFileSize();

            // The size limit applies only to Image and Document items. Example: MaxSize 5 in MB
            // gives 5242880; a FileSize of 6000000 fails with MaxSize, while a FileSize equal to
            // the limit passes because the comparison is strict.
            if (Equals(FileType.Image, preview.Type) || Equals(FileType.Document, preview.Type))
                if (fileSize > 0 && fileSize < preview.FileSize)
                {
                    SetValue(ErrorPropertyKey, PreviewErrorType.MaxSize);
                    RaiseEvent(new PreviewResultEventArgs(PreviewResultEvent, preview, FileLoadedState.LoadFail, PreviewErrorType.MaxSize, _take.ElapsedMilliseconds));
                    return;
                }

            // Passing every check clears any earlier error, so Switch goes on to set Content.
            SetValue(ErrorPropertyKey, PreviewErrorType.None);

            // An unregistered control still shows the content; this only raises the registration
            // flag, which Switch had set false moments before.
            if (!IsRegistered)
                SetValue(IsShowRegisteredPropertyKey, true);
        }

        /// <summary>
        ///   获取文件大小
        /// </summary>
        /// <returns> 获取文件大小(负数不限制) </returns>
        private long GetFileSize()
        {
            // Zero or negative MaxSize returns 0, and Verify treats 0 as no limit through its
            // fileSize > 0 test.
            if (MaxSize <= 0)
                return 0;

            switch (FileSizeUnit)
            {
                case FileSizeUnit.KB:
                    // MaxSize is cast to long before multiplying, so large limits do not overflow
                    // int. For example, 3 GB is 3221225472, above int.MaxValue of 2147483647.
                    return (long)MaxSize * 1024;
                case FileSizeUnit.MB:
                    // For example, MaxSize 20 in MB gives 20 × 1048576 = 20971520.
                    return (long)MaxSize * 1024 * 1024;
                case FileSizeUnit.GB:
                    return (long)MaxSize * 1024 * 1024 * 1024;
                case FileSizeUnit.TB:
                    // For example, MaxSize 2 in TB gives 2 × 1099511627776 = 2199023255552.
                    return (long)MaxSize * 1024 * 1024 * 1024 * 1024;
                default:
                    // Any unit outside KB, MB, GB and TB returns MaxSize unchanged, and Verify
                    // compares it directly with preview.FileSize.
                    return MaxSize;
            }
        }

        #endregion
    }
}
