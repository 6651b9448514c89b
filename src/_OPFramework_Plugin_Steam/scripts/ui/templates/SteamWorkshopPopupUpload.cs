/*
 * Popup wrapper for the upload UI that turns on DestroyOnHide and, once started, hides itself when
 * the upload UI reports a finished upload.
 */
using UnityEngine;
using TorsaNex.uMyGUI;
namespace TorsaNex.Steam.UI
{
    public class SteamWorkshopPopupUpload : uMyGUI_Popup
    {
        [SerializeField] protected SteamWorkshopUIUpload m_uploadUI = null;

        public SteamWorkshopPopupUpload()
        {
            DestroyOnHide = true;
        }
        public SteamWorkshopUIUpload UploadUI { get { return m_uploadUI; } }
        protected override void Start()
        {
            base.Start();
            // If no upload UI is assigned, no handler is attached, so the popup never hides itself
            // on upload completion.
            if (m_uploadUI != null)
                m_uploadUI.OnFinishedUpload += (p_args) =>
                {
                    Hide();
                };
        }
    }
}
