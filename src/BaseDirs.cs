namespace CybeZo
{
    /// <summary>
    /// Folders the device uploads read from and write to, both without a trailing separator.
    /// </summary>
    public class BaseDirs
    {
        public string sBaseDataPath;    //Folder for the data files written during a test.
        public string sBaseDefPath;     //Folder holding the definition files.
    }
}
