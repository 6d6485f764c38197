// Stand-in for PanelManager from Unity's UI samples: opens one animated panel at a time.
using UnityEngine;

public class PanelManager : MonoBehaviour
{
    Animator current;

    public void OpenPanel(Animator anim)
    {
        if (current == anim)
        {
            return;
        }
        anim.gameObject.SetActive(true);
        CloseCurrent();
        current = anim;
        current.SetBool("Open", true);
    }

    public void CloseCurrent()
    {
        if (current == null)
        {
            return;
        }
        current.SetBool("Open", false);
        current.gameObject.SetActive(false);
        current = null;
    }
}
