/*
 * Popup wrapper that hands out its serialized browse UI and turns on DestroyOnHide when
 * constructed.
 */
using UnityEngine;
using TorsaNex.uMyGUI;
namespace TorsaNex.Steam.UI
{
    public class SteamWorkshopPopupBrowse : uMyGUI_Popup
    {
        /// <summary>
        /// Set in the Unity inspector; BrowseUI returns null if it is left unassigned.
        /// </summary>
        [SerializeField] protected SteamWorkshopUIBrowse m_browseUI = null;

        public SteamWorkshopPopupBrowse()
        {
            DestroyOnHide = true;
        }
        public SteamWorkshopUIBrowse BrowseUI { get { return m_browseUI; } }
    }
}
