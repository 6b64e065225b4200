/*
 * Concrete subclass of MediaWrapperBase that adds no members of its own.
 */
using UltDataLibs;
using System.Windows.Controls;

namespace UltDataLibs.MediaCore
{
    public class MediaWrapper : MediaWrapperBase
    {
        public MediaWrapper()
        {
         
        }
    }
}
