/*
 * Holds shared icon images for message attachment types, each loaded from a resource packed into
 * the UltData assembly under Themes/Images/Message.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UltData.Helper;

namespace UltData.Helper
{
    public class ImageDeal
    {
        public ImageDeal()
        {
        }

        public static readonly ImageSource File_excel = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//excel.png"));
        public static readonly ImageSource File_pdf = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//pdf.png"));
        public static readonly ImageSource File_ppt = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//ppt.png"));
        public static readonly ImageSource File_word = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//word.png"));
        public static readonly ImageSource RedPacket = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//redPacket.png"));
        public static readonly ImageSource Location = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//location.png"));
        public static readonly ImageSource PersonCard = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//personCard.png"));
        public static readonly ImageSource Audio = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//pdf.png"));
        public static readonly ImageSource File_excel1 = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//pdf.png"));
        public static readonly ImageSource File_exe0 = new BitmapImage(new Uri("pack://application:,,,/UltData;component/Themes/Images/Message//pdf.png"));
    }
}
