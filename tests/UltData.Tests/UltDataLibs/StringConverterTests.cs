using System.Text;
using Xunit;

namespace UltData.Tests.UltDataLibs
{
    public unsafe class StringConverterTests
    {
        [Fact]
        public void WideStringsAreReadInlineOrThroughThePointer()
        {
            // With _Myres 7 the characters are read from _Buf; with 31, in the next case, they are
            // read through _Ptr.
            var s = new std.WideString { _Mysize = 3, _Myres = 7 };
            s._Bx._Buf[0] = 'a';
            s._Bx._Buf[1] = 'b';
            s._Bx._Buf[2] = 'c';
            Assert.Equal("abc", StringConverter.ToCSharpString(&s));

            fixed (char* text = "a longer wide string")
            {
                var p = new std.WideString { _Mysize = 20, _Myres = 31 };
                p._Bx._Ptr = text;
                Assert.Equal("a longer wide string", StringConverter.ToCSharpString(&p));
            }
        }

        [Fact]
        public void NarrowStringsFollowSizeCapacityAndCodePage()
        {
            // Size 0 gives the empty string, not null.
            var empty = new std.NarrowString { _Mysize = 0, _Myres = 15 };
            Assert.Equal("", StringConverter.ToCSharpString(&empty, 65001));

            var s = new std.NarrowString { _Mysize = 4, _Myres = 15 };
            // The bytes are written over the start of the struct, where the inline buffer lies;
            // _Mysize 4 cuts "hello" to "hell".
            byte* inline = (byte*)&s;
            for (int i = 0; i < 5; i++)
                inline[i] = (byte)"hello"[i];
            Assert.Equal("hell", StringConverter.ToCSharpString(&s, 0));
            // The same bytes under code page 936 give null.
            Assert.Null(StringConverter.ToCSharpString(&s, 936));

            byte[] utf8 = Encoding.UTF8.GetBytes("héllo wörld, long");
            fixed (byte* bytes = utf8)
            {
                var p = new std.NarrowString { _Mysize = (uint)utf8.Length, _Myres = 31 };
                p._Bx._Ptr = bytes;
                Assert.Equal("héllo wörld, long", StringConverter.ToCSharpString(&p, 65001));
            }
        }
    }
}
