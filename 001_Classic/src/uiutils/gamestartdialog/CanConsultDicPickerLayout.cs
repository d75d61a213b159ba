/*
 * Dictionary-access toggle for the solo-button picker. On mobile it passes "Accès au dictionnaire"
 * with 1 title line; elsewhere it passes "Accès diction." with 2.
 */
using TalreLia.tools;
using TalreLia.uiutils.GameStartDialog;
using System;

namespace Classic.uiutils.gamestartdialog
{
    public class CanConsultDicPickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseCanConsultDic, bool baseSetLocked)
        {
            base.Init(clicked, PlatformTool.IsMobile ? "Accès au dictionnaire" : "Accès diction.", PlatformTool.IsMobile ? 1 : 2, baseCanConsultDic, baseSetLocked);
        }
    }
}
