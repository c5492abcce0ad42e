/*
 * Holds three flags, each true by default, that callers can switch off individually.
 */
using System.Windows.Forms;

namespace CybeZo
{
    public class TaskList
    {
        public bool bAsReceived = true;
        public bool bCal = true;
        public bool bVal = true;
    }
}
