/*
 * Collects distinct file-name strings, in first-seen order, in a fixed array for lookup by index.
 * Add skips duplicates and Clear starts a new set.
 */
namespace CybeZo
{
    public class UniqueCals
    {
        /// <summary>
        /// Capacity of the name array. Names added beyond it are silently dropped.
        /// </summary>
        const int nMaxNames = 40;
        
        int nUniqueCalDefFileNames;

        string[] sUniqueCalDefFileNames = new string[nMaxNames];
        public bool[] bIsOpen = new bool[nMaxNames];
        public UniqueCals()
        {
            nUniqueCalDefFileNames = 0;
            sUniqueCalDefFileNames.Initialize();
        }

        public void Clear()
        {
            // Zeroing the count is enough, because Add scans and writes only below it, so old
            // names get overwritten.
            nUniqueCalDefFileNames =0;
            sUniqueCalDefFileNames.Initialize();
        }

        public int Amount()
        {
            return nUniqueCalDefFileNames;
        }

        public void Add(string sFileName)
        {
            // Uses case-sensitive matching, e.g. adding "a", "b", "a" leaves a count of 2.
            for (int i = 0; i < nUniqueCalDefFileNames; i++)
            {
                if (sFileName == sUniqueCalDefFileNames[i])
                {
                    return;
                }
            }

            if(nUniqueCalDefFileNames<nMaxNames)
            {
                sUniqueCalDefFileNames[nUniqueCalDefFileNames] = sFileName;
                nUniqueCalDefFileNames++;
            }
        }

        public string GetName(int ndx)
        {
            return sUniqueCalDefFileNames[ndx];
        }
    }
}
