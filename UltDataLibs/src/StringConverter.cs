/*
 * Turns native string structs and image files into .NET and WPF values. The two ToCSharpString
 * overloads choose between a string's inline buffer and its heap pointer by its reserved capacity.
 * GetThumbImage decodes a scaled, frozen bitmap, SaveThumbFile re-encodes that bitmap as JPEG, and
 * GetThumbSize computes dimensions that keep the aspect ratio. Failures come back as null or 0,
 * not as exceptions.
 */
using System;
using System.Text;
using System.Windows.Media.Imaging;
using System.IO;
using UltDataLibs;
using System.Windows.Controls;

class StringConverter
{
    unsafe public static string ToCSharpString(std.WideString* src)
    {
        char* newStr = src->_Bx._Ptr;
        // A capacity below 8 means the characters sit in the inline buffer, not behind the
        // pointer.
        if (src->_Myres < 8)
        {
            newStr = src->_Bx._Buf;
        }
        // Reads characters up to the first null terminator, not up to the stored length.
        return new String(newStr);
    }

    unsafe public static string ToCSharpString(std.NarrowString* src, uint codePage)
    {
        try
        {
            uint size = src->_Mysize;
            if (size == 0)
            {
                return "";
            }

            byte[] byteArray = new byte[size];
            for (uint i = 0; i < size; i++)
            {
                sbyte* curStr = (sbyte*)src;
                // A capacity of 16 or more means heap storage; below that, the bytes are read from
                // the start of the struct itself.
                if (src->_Myres >= 16)
                {
                    curStr = (sbyte*)src->_Bx._Ptr;
                }
                byteArray[i] = (byte)(curStr[i]);
            }

            string csString = "";
            // Only code pages 0 (decoded as ASCII), 65000 and 65001 are handled; any other throws,
            // the catch below swallows it, and the method returns null.
            switch (codePage)
            {
                case (0):
                    csString = Encoding.ASCII.GetString(byteArray);
                    break;
                case (65000):
                    csString = Encoding.UTF7.GetString(byteArray);
                    break;
                case (65001):
                    csString = Encoding.UTF8.GetString(byteArray);
                    break;
                default:
                    throw new Exception("编码转换未实现");
            }

            return csString;
        }
        catch (Exception ex)
        {

        }
        return null;
    }

    public static BitmapImage GetThumbImage(string filePath, int dstWidth)
    {
        try
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                try
                {

                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    img.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    // OnLoad reads the whole stream during EndInit, so the image stays valid after
                    // the using block disposes the file.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = fs;

                    // With only the width set, WPF scales the height to keep the aspect ratio; a
                    // zero or negative width decodes at full size.
                    if (dstWidth > 0)
                    {
                        img.DecodePixelWidth = dstWidth;
                    }

                    img.EndInit();
                    // Freezing makes the bitmap read-only and usable from other threads.
                    img.Freeze();

                    return img;
                }
                catch (Exception ex)
                {

                }
            }
        }
        catch (Exception ex)
        {

        }

       
        return null;
    }

    public static int SaveThumbFile(string filePath, string destFilePath, int dstWidth)
    {
        // Stays 0 unless the JPEG is fully written, so callers see 1 only on success.
        int ret = 0;
        try
        {
            BitmapImage img = GetThumbImage(filePath, dstWidth);
            if (img != null)
            {
                JpegBitmapEncoder jpeg = new JpegBitmapEncoder();
                jpeg.Frames.Add(BitmapFrame.Create(img, null, null, null));
                jpeg.QualityLevel = 60;
                jpeg.Rotation = Rotation.Rotate0;

                // FileMode.Create overwrites an existing destination file.
                using (FileStream fs2 = new FileStream(destFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    try
                    {
                        if (fs2 != null)
                        {
                            jpeg.Save(fs2);
                            ret = 1;
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }
        catch (Exception ex)
        {

        }
        return ret;            
    }

    public static void GetThumbSize(int img_width, int img_height, int frm_width, int frm_height, ref int final_width, ref int final_height)
    {
        int img_w;
        int img_h;

        int n1 = img_height * frm_width;
        int n2 = img_width * frm_height;

        // Compares aspect ratios by cross-multiplying: an image of 400x200 in a 100x100 frame
        // gives n1=20000 and n2=40000, so the width is 100 and the height is 20000/400=50.
        if (n2 > n1)
        {
             img_w = frm_width;
             img_h = (int)((double)n1 / img_width);
        }
        else
        {
            img_h = frm_height;
            img_w = (int)((double)n2 / img_height);
        }

        final_width = img_w;
        final_height = img_h;
    }
}
