namespace UltData.Model
{
    /// <summary>
    /// Request to the image service to decode a file into shared memory, at most
    /// Max_pixel_size pixels on the longer side (Cmd 0).
    /// </summary>
    public class FreeImageDecodeMethod
    {
        public int Cmd { get; set; }
        public int Max_pixel_size { get; set; }
        public string File_path { get; set; }
    }

    /// <summary>
    /// Request to the image service for a file's pixel size (Cmd 1).
    /// </summary>
    public class FreeImageSizeMethod
    {
        public int Cmd { get; set; }
        public string File_path { get; set; }
    }

    public class FreeImageDecodeResult
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Need_alpha { get; set; }
    }
}
