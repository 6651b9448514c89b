/*
 * On left mouse release, issues a build command at the cursor position if the projection reports
 * OK. Otherwise it plays an error sound, unless the ring-menu close tween is running.
 */
using UnityEngine;
using Commands;

public class GridProjectionMouseInputHandler : MonoBehaviour
{
    public GridProjectionSystem gps;

    private void LateUpdate()
    {
        if(Input.GetMouseButtonUp(0))
        {
            if(gps.projectionOK)
            {
                Command.CommandParams _cmdParams = new Command.CommandParams(BuildManager.Instance.cursor.transform.position);
                CommandManager.Instance.Execute(CommandManager.Instance.cmdBuild, _cmdParams);
			}
            else
			{
                if(!DG.Tweening.DOTween.IsTweening("ringMenuTweenClose"))
				{
                    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("buttonError01");
                }
            }
		}
    }
}
