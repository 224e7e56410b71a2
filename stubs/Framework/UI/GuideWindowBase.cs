// Replacement for the app framework's guide window base: a window with the mask the guide moves.
using UnityEngine;

namespace FrameWork.GuideSystem
{
    public class GuideWindowBase : UIWindowBase
    {
        public GameObject m_mask;
    }
}
