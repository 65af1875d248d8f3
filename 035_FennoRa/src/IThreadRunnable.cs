/// <summary>
/// IThreadRunnable provides method declarations similar
/// to Java.Lang.IThreadRunnable.
/// </summary>
public interface IThreadRunnable 
{

    /// <summary>
    /// When an object implementing interface <code>IThreadRunnable</code> 
    /// is used to create a thread, starting the thread causes the object's 
    /// <code>Run</code> method to be called in that separately executing 
    /// thread. 
    /// </summary>
    void Run();
}
