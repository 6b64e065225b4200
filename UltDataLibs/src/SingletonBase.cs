/*
 * Holds one shared DataAnalysisWrapper slot and one mutex that subclasses can lock.
 */
using UltDataLibs.DataAnalysis;

public class SingletonBase
{
    protected static DataAnalysisWrapper _instance;
    protected static System.Threading.Mutex _syncMutex = new System.Threading.Mutex();
    protected SingletonBase()
    {
    }
}
