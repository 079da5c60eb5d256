/*
 * Pauses and resumes the character's particles and any child MasterController. particle_ is set
 * during a pause, so a repeated pause call returns early and resume releases the cache for the
 * next pause.
 */
using UnityEngine;

namespace MIRAVIK
{
public class CharacterPause : PauseTarget
{
    private ParticleCache particle_ = null;
        
    override protected void PauseEx()
    {
        if (particle_ != null)
        {
            return;
        }
        FigureController controller = GetComponentInChildren<FigureController>();
        // The particle cache is fetched again on each pause instead of being kept after resume.
        particle_ = controller.ParticleCache;
        if (particle_ != null)
            particle_.Pause();

        var masterController = GetComponentInChildren<MasterController>();
        if (masterController != null)
        {
            masterController.Pause();
        }
    }
        
    override protected void ResumeEx()
    {
        if( particle_ != null )
        {
            particle_.Resume();
            particle_ = null;
        }

        var masterController = GetComponentInChildren<MasterController>();
        if (masterController != null)
        {
            masterController.Resume();
        }
    }
}
        
}
