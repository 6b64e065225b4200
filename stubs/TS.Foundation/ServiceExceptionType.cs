// Stand-in for the maker's TS.Foundation library (outside code): the error codes the analysis engine
// reports. The engine is a stand-in that reports none, so a code only has to differ from 0, which
// the program keeps for "no error".
namespace TS.Foundation
{
    public enum ServiceExceptionType
    {
        /// <summary>The computer's disk has less free space than the analysis needs.</summary>
        File_Failure_LessOfDiskMinSpace = 1
    }
}
