/*
 * Runs the dragon egg draw. A click on the open button or the egg, or a call to OpenEgg, rolls a
 * loot item, adds it through PlayerModel and plays a timed chain of soul, egg and shake effects.
 * _lock blocks further draws and the close button until that chain ends. A null click event marks
 * an ad-driven draw. Update keeps the ad button and a countdown label in step with the free-egg
 * time that InitADOpen reads.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Egg界面。
/// </summary>
public class DragonEggWindow: UIWindowBase
{
	private bool _lock = false;
	/// <summary>
	/// Seconds left on the free-egg countdown. InitADOpen reloads it from PlayerModel and Update
	/// counts it down.
	/// </summary>
	private float n_adOpenEggTimer = 1;//AD 开启龙蛋广告

    public override void OnClose()
    {
		PlayerModel.GetInstence ().isopenegg = false;
		RemoveAllListener();
		_lock = false;
    }

     
    public override void OnOpen()
    {
		PlayerModel.GetInstence ().isopenegg = true;
        AddOnClickListener("btn_close", Btn_close);
		AddOnClickListener("btn_img_open", Btn_img_open);

		AddOnClickListener ("btn_egg", Btn_img_open);
		AddOnClickListener ("btn_adOpenEgg",Btn_ADOpen);//AD 开启龙蛋广告

		InitADOpen ();//AD 开启龙蛋广告
    }
	private delegate void degg();
	/// <summary>
	/// Shakes the egg in bursts. Once the rotate callback has run five times, a step 0.3 s later
	/// runs callBack if times is 0 or less; otherwise it recurses with times cut by 1 to 4, because
	/// the int Random.Range upper bound is exclusive. For example, 5 may become 2 and then -1,
	/// which gives three bursts before callBack.
	/// </summary>
	void Sheak(int times = 5,degg callBack = null){
		int i = 0;
		AnimSystem.Rotate (GetGameObject ("btn_egg"),new Vector3 (0f,0f,7f),new Vector3(0f,0f,0f),0.1f,0,true,InterpType.Default,false,RepeatType.PingPang,5,delegate (object[] c) {
			i++;
			if(i>=5){
				Timer.DelayCallBack (0.3f, delegate(object[] k) {
					if(times<=0){
						if(callBack != null){
							callBack();
						}
					}else{
						Sheak((times - Random.Range(1,5)),callBack);
					}
				});
			}
		});
	}

	//AD 自动开启龙蛋
	public void OpenEgg(){
		Btn_img_open (null);
		InitADOpen ();
	}
	/// <summary>
	/// 选择抽取道具
	/// </summary>
	void  Btn_img_open(InputUIOnClickEvent e)
	{
		if(_lock){return;}
		_lock = true;
		bool isAD = (e==null);
		SetEnabeled ("btn_close",!_lock);
		int dragonsoul = PlayerModel.GetInstence ().GetDragonSoul ();
		PlayerModel.item_info item = PlayerModel.GetInstence ().ChoseItemLoot (isAD);
		// For a normal click the draw stops when the soul count is below need_soul or is not
		// positive. An ad-driven draw goes on either way.
		if (dragonsoul < item.need_soul || dragonsoul <= 0) {
			if(!isAD){
				AlterManager.GetInstence().Alter ("Not enough DragonSoul", null);
				_lock = false;
				SetEnabeled ("btn_close",!_lock);
				return;
			}
		}
		PlayerModel.GetInstence ().Lotto_Add_Item_No_Event (item);
		// An item whose id and count are both -1 gets no reward effects, and the lock is released
		// after 0.5 s.
		if (item.item_id == -1 && item.item_num == -1) {
			Timer.DelayCallBack (0.5f, delegate(object[] o) {
				_lock = false;
				SetEnabeled ("btn_close",!_lock);
			});
		} else{
		
			// Twelve soul effects fly in 0.7 s from one unit right of the dragon spirit anchor to
			// the egg layer. Each goes back to the pool after 0.8 s.
			for (int k = 0; k < 12; k++)
			{
				Vector3 pos = BoxManager.GetInstance().GetUIpos("dragonspirit_pos");
				pos = pos + new Vector3(1, 0, 0);
				GameObject eff = GameObjectManager.CreateGameObjectByPool("Effect_jiesuanbushu_4_soul", UIManager.s_UILayerManager.m_NormalLayerParent.gameObject);
				eff.transform.localScale = Vector3.one;
				eff.transform.position = pos;
				GameObjectManager.DestroyGameObjectByPool(eff, 0.8f);
				AnimSystem.BezierMove(eff, pos, GetPosition("lay_eff_egg"), 0.7f,new float[]{0.8f,0f});
			}

			Timer.DelayCallBack(1, delegate (object[] o)
			{
				AlterManager.GetInstence().PopGoods(item.item_id.ToString(), item.item_num,2);
				GameObject effect = GameObjectManager.CreateGameObjectByPool("Effect_Loongdan03", GetGameObject("lay_eff_egg"));
				GameObjectManager.DestroyGameObjectByPool(effect, 4);
				effect.transform.localScale= Vector3.one;

				Sheak (5, delegate {
					PlayAudio.PlayFX ("win");
					GameObject effectil = GameObjectManager.CreateGameObjectByPool("Effect_Loongdan04", GetGameObject("lay_eff_egg"));
					GameObjectManager.DestroyGameObjectByPool(effectil, 1);
					effectil.transform.localScale= Vector3.one;

					Timer.DelayCallBack(0.3f, delegate (object[] k)
					{
						AlterManager.GetInstence().PopGoods(item.item_id.ToString(), item.item_num,2);
					});
					// The lock and the close button are released only at the end of the chain:
					// about 1 s, plus the shake time, plus 0.6 s after the draw starts.
					Timer.DelayCallBack (0.6f, delegate (object[] k) {
						GlobalEvent.DispatchEvent (PlayerModel.PlayerModelEvents.hero_property_change);
						_lock = false;
						SetEnabeled ("btn_close",!_lock);
					});
				});
			
			});
		}
    }
    void Btn_close(InputUIOnClickEvent inputEvent)
    {
       
		if(_lock){return;}
		SetEnabeled ("btn_close",!_lock);
		ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseDragonEggWindow();
    }


	//--AD  开启龙蛋
	void Btn_ADOpen(InputUIOnClickEvent inputEvent)
	{
		// A reward ad is requested only when no free-egg time remains; the countdown is reloaded
		// in both cases.
		if (PlayerModel.GetInstence ().GeteveryDayFreeEggTime () == 0) {
			SDKManager.PlayAD (ADType.Reward, "tagOpenEgg");
		}
		InitADOpen ();
	}
	/// <summary>
	/// 初始化 AD开启龙蛋
	/// </summary>
	void InitADOpen()
	{
		n_adOpenEggTimer = PlayerModel.GetInstence().GeteveryDayFreeEggTime();
	}
	void Update()
	{
		if (ADMain.ADIsAvailable())
		{
			SetActive("btn_adOpenEgg", true);
		}
		else
		{
			SetActive("btn_adOpenEgg", false);
		}
		if (n_adOpenEggTimer > 0)
		{
			n_adOpenEggTimer -= Time.deltaTime;
			SetActive("txt_adOpenEggTime", true);
			SetActive("btn_adOpenEgg", true);
			SetText("txt_adOpenEggTime", ADMain.TimeToString((int)n_adOpenEggTimer, true));
		}
		else
		{
			n_adOpenEggTimer = 0;
			SetActive("txt_adOpenEggTime", false);
		}
	}
}
