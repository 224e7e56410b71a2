/*
 * Login screen: OnOpen shows the app version from SystemInfoTool and wires two buttons,
 * btn_facebook forwarding to LoginStatus.Login and btn_mid to LoginStatus.Regist.
 */
using UnityEngine;

public class LoginWindow : UIWindowBase
{


    public override void OnClose()
    {
        base.OnClose();
    }

    public override void OnOpen()
    {

        AddOnClickListener("btn_facebook", Btn_facebook);
        AddOnClickListener("btn_mid", Btn_mid);

        SetText("txt_version", "Version:" + SystemInfoTool.GetSysInfo("version"));
    }

    private void Btn_facebook(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<LoginStatus>().Login();
    }

    private void Btn_mid(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<LoginStatus>().Regist();
    }
}
