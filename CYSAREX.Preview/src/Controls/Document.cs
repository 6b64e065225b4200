namespace CYSAREX.Preview.Controls
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using TS.ControlLibV2.Enums;

    /// <summary>
    ///   文档预览的基类: 设置 FilePath 时读取文件, 由派生类填写 Content 与 State
    /// </summary>
    public class Document : ContentControl
    {
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register(nameof(FilePath), typeof(string), typeof(Document),
            new PropertyMetadata(null, (d, e) => ((Document)d).ReadFile((string)e.NewValue)));

        /// <summary> The file to show. </summary>
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        protected static readonly DependencyPropertyKey StatePropertyKey = DependencyProperty.RegisterReadOnly(nameof(State), typeof(FileLoadedState), typeof(Document),
            new PropertyMetadata(FileLoadedState.Normal));

        public static readonly DependencyProperty StateProperty = StatePropertyKey.DependencyProperty;

        public FileLoadedState State => (FileLoadedState)GetValue(StateProperty);

        public static readonly DependencyProperty TimeoutProperty = DependencyProperty.Register(nameof(Timeout), typeof(int), typeof(Document), new PropertyMetadata(30));

        /// <summary> Seconds a conversion may take. </summary>
        public int Timeout
        {
            get { return (int)GetValue(TimeoutProperty); }
            set { SetValue(TimeoutProperty, value); }
        }

        public static readonly DependencyProperty TimeoutCmdProperty = DependencyProperty.Register(nameof(TimeoutCmd), typeof(ICommand), typeof(Document));

        /// <summary> Run when reading the file took longer than <see cref="Timeout" />. </summary>
        public ICommand TimeoutCmd
        {
            get { return (ICommand)GetValue(TimeoutCmdProperty); }
            set { SetValue(TimeoutCmdProperty, value); }
        }

        private static readonly string[] TextExtensions = { ".txt", ".csv", ".xml" };

        /// <summary> The plain-text documents of the preview's list, shown as text rather than converted to an image. </summary>
        protected static bool IsTxt(string fileName)
            => TextExtensions.Contains(Path.GetExtension(fileName), StringComparer.OrdinalIgnoreCase);

        protected virtual void ReadFile(string path)
        {
        }
    }
}
