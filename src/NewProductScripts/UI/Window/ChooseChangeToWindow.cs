/*
 * Shows up to seven egg slots over a board box, filled from the legend rows keyed 10000 to 10006,
 * except the row whose ID matches the box's. Call SetContent after opening: it stores both
 * callbacks, puts a pooled marker effect on the box and wires each shown slot. A slot click hands
 * that row's ID to the ok callback, the close button calls the close callback, and both then close
 * the window through GameStatus.
 */
using UnityEngine;
using UnityEngine.UI;
using static Game;

public class ChooseChangeToWindow : UIWindowBase
{
	private int id;
	private GameObject hicon;
	private AlterManager.AMfun_1  _ok;
	private AlterManager.AMfun _close;
	public override void OnClose()
	{
		base.OnClose ();
		RemoveAllListener();
		CleanItem ();
		// The marker effect from SetContent goes back to the pool before the callbacks and the ID
		// are cleared.
		GameObjectManager.DestroyGameObjectByPool(hicon);
		id = 0;
		_close = null;
		hicon = null;
		_ok = null;
	}
	public override void OnOpen()
	{
		AddOnClickListener("btn_close", Btn_close);
		AddOnClickListener ("btn_ok", Btn_ok);
	}

	void Btn_ok(InputUIOnClickEvent e){
		PlayAudio.PlayFX ("SE_012");
		id = int.Parse(e.m_pram);
		if (_ok != null) {
			_ok (id);
		}
		ApplicationStatusManager.GetStatus<GameStatus>().CloseChooseChangeToWindow();
	}

	void Btn_close(InputUIOnClickEvent e){
		if (_close != null) {
			_close ();
		}
		ApplicationStatusManager.GetStatus<GameStatus>().CloseChooseChangeToWindow();
	}

	public void SetContent(BoxData box,AlterManager.AMfun_1 ok,AlterManager.AMfun close){
		_ok = ok;
		_close = close;
		Box b = BoxManager.GetInstance ().all_back_box [box.X, box.Y];
		hicon = GameObjectManager.CreateGameObjectByPool ("Effect_jindutiao");
		hicon.transform.localScale  = Vector3.one;
		hicon.transform.position = b.transform.position;

		for (int j = 0; j < 7; j++) {
			SetActive ("egg_"+j,false);
		}

		DataTable dt = PlayerModel.GetInstence ().GetLegenData ();

		int k = 0;
		// k packs the shown rows into consecutive slots. If the box matches row 10002, rows 10000
		// and 10001 fill egg_0 and egg_1, rows 10003 to 10006 fill egg_2 to egg_5, and egg_6 stays
		// hidden.
		for (int i = 10000; i < 10007; i++) {
			SingleData s = dt.GetLineFromKey (i.ToString());
			if (box.Data.GetInt ("ID") != s.GetInt ("ID"))
            {
				SetActive ("egg_"+k,true);
			
				UGUITool.set_icon(GetImage ("egg_"+k),s.GetString ("icon"), true);
				UGUITool.set_icon(GetImage ("egg_"+k+"_face"),s.GetString ("icon")+"_0", true);

				AddOnClickListener ("egg_"+k,Btn_ok,s.GetString ("ID"));
				k++;
			}
		}
	}
}
