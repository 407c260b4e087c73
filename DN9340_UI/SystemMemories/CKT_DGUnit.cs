using System.Windows.Forms;
using System.Threading;

namespace DN9340_UI.SystemMemories
{
    /// <summary>
    /// Summary description for CKT_DGUnit.
    /// </summary>
    public class CKT_DGUnit
    {
        /// <summary>
        /// Every unit, status and address lookup goes through this bar. A null bar makes those
        /// accessors throw.
        /// </summary>
        private DN9340NavBar m_myNavBar = null;
        /// <summary>
        /// New units start selected, so a batch covers every listed unit until a user or a
        /// successful pass clears the tick.
        /// </summary>
        private bool m_bSelectMe = true;
        private string m_sComment = "";
        /// <summary>
        /// This is set by the write pass when erasing the preset flash throws. Later write passes
        /// then skip this unit.
        /// </summary>
        private bool m_LockedPresets = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="NavBar">DN9340 Navigation Bar to be placed in amongst the RW All Memories Group</param>
        public CKT_DGUnit(DN9340NavBar NavBar)
        {
            m_myNavBar = NavBar;
        }
        /// <summary>
        /// Property that determines wether this unit's presets are locked
        /// </summary>
        public bool PresetsLocked
        {
            get { return m_LockedPresets; }
            set { m_LockedPresets = value; }
        }

        /// <summary>
        /// This is the DN9340 Navigation Bar to be placed in amongst the RW All Memories Group
        /// </summary>
        public DN9340NavBar NavBar
        {
            get{ return m_myNavBar;}
        }

        /// <summary>
        /// Accessor to determine Unit Name. - Don't set it, it is tied to the hardware!
        /// </summary>
        public string UnitName
        {
            // This is read live from the unit behind the bar on every call, so it never goes
            // stale.
            get{return m_myNavBar.TargetUnit.UnitName;}
        }

        /// <summary>
        /// Accessor to determine Unit Address - Don't set it, it is tied to the hardware!
        /// </summary>
        public string Address
        {
            get{return m_myNavBar.UnitAddress.ToString();}
        }

        /// <summary>
        /// Accessor to determine Availiability of the Unit
        /// </summary>
        public string Availiability
        {
            get{return "";}
        }

        /// <summary>
        /// property to Store and retrieve the custom comment as set by the R/W All Memories Thread
        /// </summary>
        public string Comment
        {
            get{return m_sComment;}
            set{m_sComment = value;}
        }
        /// <summary>
        /// Property storing whether this unit is selected or not.
        /// </summary>
        public bool Ticked
        {
            get{return m_bSelectMe;}
            set{m_bSelectMe = value;}
        }
        /// <summary>
        /// Function to toggle the select column marker. choses not to use the ticked property as it could expose
        /// the object to outside manipulation.
        /// </summary>
        public void ToggleTicked()
        {
            // This flips the selection without the caller needing to read the current value first.
            m_bSelectMe = !m_bSelectMe;
        }
    }
}
