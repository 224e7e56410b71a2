/*
 * Draws and animates one cell of the game board. SetData reads a map row and the legend table from
 * PlayerModel, then stacks icon sprites for the back, active or front layer. Each SpriteRenderer
 * it creates goes into sps, so UpdateOrder can give them consecutive sorting orders. Callers set
 * x/y and the move and target fields. Move, Die, Boom, Show and Merge use them to index the
 * BoxManager grids all_box, all_back_box and all_front_box when placing animations and effects. A
 * static counter shared by every Box raises the pitch of successive egg-break sounds.
 */
using UnityEngine;
using System.Collections.Generic;


//负责具体生成游戏盘面
public partial class Box : UIBase
{
	public bool is_null=false;
	public int  move_from_x=0;
	public int  move_from_y=0;
	public int	move_to_x=0;
	public int	move_to_y=0;
	public int  scroll_to_x=0;
	public int  scroll_to_y=0;
	public int 	id=-1;
	public int	x=-1;
	/// <summary>
	/// Backing field for y. The property setter also rebinds the click listener on back-layer
	/// boxes.
	/// </summary>
	public int	_y=-1;
	/// <summary>
	/// Base sorting order. The Order setter reapplies it to sps immediately, while SetData writes
	/// the field directly and applies it once at the end.
	/// </summary>
	private Layer order;
	public Layer layer=Layer.active;
	private DataTable boxdatas=null;
	private SingleData data=null;
	public int 	link_index=-1;
	/// <summary>
	/// Merge uses these as indices into all_back_box, so they must be set to a real cell first; the
	/// default -4 cannot index an array.
	/// </summary>
	public int	target_x=-4;
	public int	target_y=-4;
	public SingleData Data
	{
		get{return data;}
		set{data=value;}
	}
	/// <summary>
	/// Size applied by SetData through SetSizeDelta.
	/// </summary>
	private int width=128;
	private int height=128;
	public int Width
	{
		get{return width;}
		set{width=value;}
	}
	public int Height
	{
		get{return height;}
		set{height=value;}
	}
	/// <summary>
	/// Local scale given to icon sprites on the active and front layers.
	/// </summary>
	private int eggwidth=120;
	private int eggheight=120;
	public int Eggwidth
	{
		get{return eggwidth;}
		set{eggwidth=value;}
	}
	public int Eggheight
	{
		get{return eggheight;}
		set{eggheight=value;}
	}
	/// <summary>
	/// Local scale of sprite_broder on back-layer boxes.
	/// </summary>
	private int bgwidth=120;
	private int bgheight=120;
	public int Bgwidth
	{
		get{return bgwidth;}
		set{bgwidth=value;}
	}
	public int Bgheight
	{
		get{return bgheight;}
		set{bgheight=value;}
	}
	public Box.Layer OldOrder;

	/// <summary>
	/// Returns the hold effect created by Show to the pool, so it does not outlive the box.
	/// </summary>
	protected override void OnUIDestroy()
	{
		if (holdFX != null)
		{
			GameObjectManager.DestroyGameObjectByPool(holdFX, true);
			holdFX = null;
		}
	}

	public Box.Layer Order
	{
		get{return order;}
		set
		{
			order=value;
			UpdateOrder();
		}
	}
	/// <summary>
	/// Renderers in drawing order; index 0 gets the lowest sorting order.
	/// </summary>
	private List<SpriteRenderer> sps=new List<SpriteRenderer>();
	
	/// <summary>
	/// On back-layer boxes the click payload is "x|y", so x must be assigned before y or the
	/// payload carries the old x.
	/// </summary>
	public int y
	{
		get{return _y;}
		set
		{
			_y=value;
			if(layer==Layer.back)
			{
				RemoveAllListener();
				AddOnClickListener("star_btn_click",Game.GetInstence().BoxClick,x+"|"+_y);
			}
		}
	}
	/// <summary>
	/// Change compares against this to choose between a steady show and a fade-in.
	/// </summary>
	private string lastFaceicon = string.Empty;

	// 下落前上抬的距离
	private readonly Vector3 c_upDistance = new Vector3(0f, 30f, 0f);

	// 蛋孵化的音效
	private const string c_eggSoundFX = "SE_017";
	// 蛋音效分级
	private const int c_dieIndexMax = 15;
	/// <summary>
	/// Shared by all boxes, so rapid breaks across the board climb in pitch together.
	/// </summary>
	private static int m_dieIndex = 0;

	// hold特效
	private GameObject holdFX = null;

	/// <summary>
	/// Restores the defaults; layer is not reset. Because y goes through the property, a back-layer
	/// box rebinds its listener with "-1|-1".
	/// </summary>
	public void R2Def()
	{
		sps = new List<SpriteRenderer>();
		boxdatas=null;
		Data=null;
		id=-1;
		CleanItem();
		x=-1;
		y=-1;
		link_index=-1;
		target_x=-4;
		target_y=-4;
		is_null=false;
		move_from_x=0;
		move_from_y=0;
		move_to_x=0;
		move_to_y=0;
		scroll_to_x=0;
		scroll_to_y=0;
	}
	/// <summary>
	/// Example: Order active (5) with three renderers gives orders 5, 6 and 7. Seven renderers
	/// reach 11, which still stays below front (12).
	/// </summary>
	public void UpdateOrder()
	{
		int count=sps.Count;
		int o=(int)Order;
		for(int i=0;i<count;i++)
		{
			sps[i].sortingOrder=o++;
		}
	}
	public void UpdateSortingLayer(string layer)
	{
		int count=sps.Count;
		for(int i=0;i<count;i++)
		{
			sps[i].sortingLayerName=layer;
		}
	}
	/// <summary>
	/// Each call adds one img_icon child under lay_icon and appends its renderer. On the active
	/// layer the box's own img_Sprite is appended only once, on the first call.
	/// </summary>
	public void SetStyle(string icon)
	{
		UIBase uib1=CreateItem("img_icon","lay_icon");
		uib1.RectTransform.anchoredPosition3D=Vector3.zero;
		GameObject child = uib1.GetGameObject("Sprite");
		SpriteRenderer sri=child.GetComponent<SpriteRenderer>(); 
		sri.color = Color.white;
		UGUITool.set_SpriteRender(child,icon);
		sps.Add(sri);
		if (layer == Layer.active || layer == Layer.front)
		{
			child.transform.localScale = new Vector3(Eggwidth,Eggheight,1);
		}
		
		if(order==Layer.active)
		{
			GameObject child1=GetGameObject("img_Sprite");
			SpriteRenderer sri1=child1.GetComponent<SpriteRenderer>(); 
			if(!sps.Contains(sri1))
				sps.Add(sri1);
		}
	}
	/// <summary>
	/// Loads only the legend row for id and builds no sprites; the key is the id as a string.
	/// </summary>
	public void SetData(int id)
	{
		CleanItem();
		boxdatas=PlayerModel.GetInstence().GetLegenData();
		Data=boxdatas.GetLineFromKey(id+"");
	}
	/// <summary>
	/// 设置宝箱表现
	/// </summary>
	/// <param name="sd">宝箱map 数据</param>
	/// <param name="l">所在层级</param>
	public void SetData(SingleData sd,Layer l)
	{
		// Layer and sorting base are both set to l, so a box's renderers start at its layer value.
		layer=l;
		order=l;
		if(l==Layer.back)
		{
			RemoveAllListener();
			AddOnClickListener("star_btn_click",Game.GetInstence().BoxClick,x+"|"+_y);
		}
		SetSizeDelta(width,height);
		if(l==Layer.back)
		{
			GameObject spritebroder=GetGameObject("sprite_broder");
			spritebroder.transform.localScale=new Vector3(Bgwidth,Bgheight,1);
		}


		// Earlier icon items are removed and their renderers dropped before new ones are built.
		CleanItem();
		sps=new List<SpriteRenderer>();
		Data=sd;

		boxdatas=PlayerModel.GetInstence().GetLegenData();
		id=sd.GetInt("ID");
		SingleData sdsz=null;
		int[] upList = new int[0];
		int count=0;
		// Every nonzero id in upground is drawn in order. Data ends as the last drawn row, or null
		// if the array is empty or all zeros.
		if(l==Layer.front)
		{
			upList = sd.GetIntArray("upground");
			count=upList.Length;
			for(int i=0;i<count;i++)
			{
				int bid=upList[i];
				if(bid==0)
					continue;

				sdsz=boxdatas.GetLineFromKey(bid+"");
				SetStyle(sdsz.GetString("icon"));
			}
			Data=sdsz;
		}

		if(l==Layer.back)
		{
			// A special back style from BoxManager replaces the background list and shows the
			// border sprite instead.
			string curBoxStyle = BoxManager.GetInstance().GetBoxStyle4Back(x,y);	//查看是否有背景特殊表现
			bool isShowLogo = !string.IsNullOrEmpty(curBoxStyle);												//是否显示函数
			SetActive("sprite_broder",isShowLogo);																//是否显示红色光环

			if(isShowLogo)
			{
				GameObject spritebroder=GetGameObject("sprite_broder");
				SpriteRenderer sri=spritebroder.GetComponent<SpriteRenderer>(); 
				sri.color = Color.white;

				UGUITool.set_SpriteRender(spritebroder, curBoxStyle);
			}
			else
			{
				upList = sd.GetIntArray("background");
				count=upList.Length;
				for(int i=0;i<count;i++)
				{
					int bid=upList[i];
					if(bid==0)
						continue;

					sdsz=boxdatas.GetLineFromKey(bid+"");
					SetStyle(sdsz.GetString("icon"));
				}
			}

			// When the logo branch runs, sdsz is still null here, so Data becomes null.
			Data=sdsz;
		}
		if(l==Layer.active)
		{
			SetActive("img_face_icon",false);
			upList = sd.GetIntArray("covers");
			int coverCount=upList.Length;
			int bid=0;
			for(int ii=0;ii<coverCount;ii++)
			{
				int coverID=upList[ii];
				if(coverID==0)
					continue;
				// A c_normal cover means the box content is picked at random rather than named.
				if(coverID==LevelInfo.c_normal)
				{
					int type=sd.GetInt("type");
					// Type 66 picks one id from randomlist (Random.Range with ints excludes
					// listLen), draws every cover of that row, and adopts it as id and Data.
					if(type==66)
					{
						int[] listID=sd.GetIntArray("randomlist");
						int listLen=listID.Length;
						bid=listID[UnityEngine.Random.Range(0,listLen)];//随机
						SingleData sdsz2=boxdatas.GetLineFromKey(bid+"");
						int coverCount2=sdsz2.GetIntArray("covers").Length;
						for(int i=0;i<coverCount2;i++)
						{
							int bid2=sdsz2.GetIntArray("covers")[i];
							SingleData sdsz22=boxdatas.GetLineFromKey(bid2+"");
							SetStyle(sdsz22.GetString("icon"));
						}
						id=bid;
						Data = sdsz2;
					}
					else
					{
						// Other types take a random box id from BoxManager.
						bid=BoxManager.GetInstance().GetRandBoxID();
						sdsz=boxdatas.GetLineFromKey(bid+"");
						SetStyle(sdsz.GetString("icon"));
						id=bid;
						Data = sdsz;
					}
				}
				else
				{
					// A named cover is drawn directly. With more than one cover, for example
					// covers [a, b], both are drawn but id and Data fall back to the map row's own
					// ID.
					sdsz=boxdatas.GetLineFromKey(coverID+"");
					SetStyle(sdsz.GetString("icon"));

					id=coverID;
					if(coverCount>1)
					{//表示是随机颜色  判断类型
						id=sd.GetInt("ID");
					}
					sdsz=boxdatas.GetLineFromKey(id+"");
					Data = sdsz;
				}
			}
		}
		// Applies sorting orders once all renderers have been collected.
		UpdateOrder();
	}
	/// <summary>
	/// faceid 5 uses face variant 2, 6–8 use 3, 9 and above use 1, and below 5 use variant 0 only
	/// when GetFace(id) is true. Otherwise the face is hidden.
	/// </summary>
	public void Change(int faceid)
	{
		SetActive("img_face_icon",true);
		string faceIcon = string.Empty;
		if(faceid == 5)
		{
			faceIcon = BoxManager.GetInstance().GetFaceStr(id, 2);
		}
		else if(faceid >= 6 && faceid < 9)
		{
			faceIcon = BoxManager.GetInstance().GetFaceStr(id, 3);
		}
		else if(faceid >= 9)
		{
			faceIcon = BoxManager.GetInstance().GetFaceStr(id, 1);
		}
		else
		{
			if(faceid < 5 && BoxManager.GetInstance().GetFace(id))
			{
				faceIcon = BoxManager.GetInstance().GetFaceStr(id, 0);
			}
			else
			{
				SetActive("img_face_icon",false);
			}
		}

		if(!string.IsNullOrEmpty(faceIcon))
		{
			GameObject child1=GetGameObject("img_Sprite");
			UGUITool.set_SpriteRender(child1, faceIcon);
			// The same icon as last time is set straight to full alpha. A new icon fades from 0 to
			// 1 over 0.5 s.
			if (lastFaceicon == faceIcon)
			{
				child1.AlphaTo(1f, 1f, 0.1f, 0);
			}
			else
			{
				child1.AlphaTo(0f, 1f, 0.5f, 0);
			}
		}
		else
		{
			SetActive("img_face_icon",false);
		}

		lastFaceicon = faceIcon;

		

	}
	/// <summary>
	/// Plays the hit sound and rocks the box 20 degrees on z in a ping-pong rotation repeated 3
	/// times.
	/// </summary>
	public void Swing()
	{
		PlayAudio.PlayFX("hit", 0.0f, 1.0f);
		gameObject.Rotate (new Vector3(0, 0, 20), new Vector3(0, 0, 0), 0.1f, 0, true, InterpType.Default, false, RepeatType.PingPang, 3, null);
	}
	/// <summary>
	/// Returns the rows fallen. Duration example: from row 5 to 3 gives distance 2, so 1.0, clamped
	/// to 0.8, plus 0.1, halved to 0.45. Distance 0 gives (0.3+0.1)/2 = 0.2.
	/// </summary>
	public int Move()
	{
		InterpType interpType = InterpType.OutQuad;
		int maph=BoxManager.GetInstance().maph;
		int distance= move_from_y-move_to_y;
		float time=distance*0.5f;
		time=time<=0.3f?0.3f:time;
		time=time>=0.8f?0.8f:time;
		time+=0.1f;
		time*=0.5f;
		Box target=BoxManager.GetInstance().all_back_box[move_to_x,move_to_y];
		// Spawn point above the board: 1200 plus 100 for each row the source lies above maph.
		Vector3 start_pos=new Vector3(target.transform.localPosition.x, 1200 + 100 * (move_from_y - maph),target.transform.localPosition.z);
		Vector3 toPos = target.transform.localPosition + new Vector3(0, 0, 0);

		// MoveDownPass2 reads these by position: interpolation, destination, duration and stagger
		// row.
		object[] args = new object[]{interpType, target.transform.localPosition, time, move_from_y};

		target.gameObject.StopAnim();
		this.gameObject.StopAnim();
		// Boxes spawning above the board start 1800 above their target. The second stage fires
		// after move_from_y*0.1 s with no extra stagger, because args[3] is set to 0.
		if(move_from_y>=maph)
		{
			transform.localPosition = target.transform.localPosition + new Vector3(0, 1800, 0);
			gameObject.Move(start_pos, toPos, 0.0f, move_from_y * 0.1f, true, InterpType.OutQuad, false, RepeatType.Once, -1, null);

			args[3] = 0;
			Timer.DelayCallBack(move_from_y * 0.1f, this.MoveDownPass2, args);
		}
		else
		{
			// Boxes already on the board first lift by c_upDistance over 0.15 s; the second stage
			// runs when that lift completes.
			gameObject.Move(null, transform.localPosition + c_upDistance, 0.0f, 0.15f, true, InterpType.OutQuad, false, RepeatType.Once, -1, null, this.MoveDownPass2, args);
		}
		
		return distance;
	}

    /// <summary>
    /// Waits row*0.02 s before MoveDownPass3 (row 4 gives 0.08 s). Since arg[1] is cast from
    /// Vector3, toPos always has a value.
    /// </summary>
    private void MoveDownPass2(params object[] arg)
    {
        Vector3? toPos = (Vector3)arg[1];
        Vector3 toPosTrue = toPos.HasValue ? toPos.Value : Vector3.zero;
        InterpType interpType = (InterpType)arg[0];
        float time = (float)arg[2];
        Timer.DelayCallBack((int)arg[3] * 0.02f, (args) => MoveDownPass3(toPosTrue, interpType, time), new object[0]);
    }

    public void Die(Game.BoxData fb = null)
	{
		AnimSystem.StopAnim(base.gameObject, false);

		// The hitting box's hitFx takes priority over this box's own dieFx.
		string s = (fb != null && fb.Data.GetString("hitFx") != null) ? fb.Data.GetString("hitFx") : Data.GetString("dieFx");
		var soundFx = Data.GetString("soundFx");

		// 碎蛋的时候，蛋音效分级
		if (soundFx == c_eggSoundFX)
		{
			// Pitch steps by 0.02 per break. Index 15 plays at 1.30, then the index goes to 16 and
			// wraps to 0.
			PlayAudio.PlayFX(soundFx, 0.0f, 1.0f + (0.02f * m_dieIndex));
			m_dieIndex++;

			if (m_dieIndex > c_dieIndexMax)
			{
				m_dieIndex = 0;
			}
		}
		else
		{
			PlayAudio.PlayFX(soundFx, 0.0f, 1.0f);
		}
		
		if(s!=null)
		{
			GameObject va=GameObjectManager.CreateGameObjectByPool(s,null,true);
			GameObjectManager.DestroyGameObjectByPool(va,2f);
			Box bi=BoxManager.GetInstance().all_back_box[x,y];
			Vector3 vi=bi==null?Vector3.zero:bi.transform.position;
			
			va.transform.localScale=Vector3.one;
			// The effect sits at the back cell's world position, raised slightly so it draws in
			// front.
			va.transform.position=vi+Vector3.up *0.03f;
		}
	}
	/// <summary>
	/// Clears the grid slot at once so board logic sees the cell empty, while the visual removal is
	/// delayed. IDs of 50000 and up wait a flat 0.05 s. Others wait 0.05 s per unit of distance, so
	/// three cells away gives 0.15 s and a ripple outward.
	/// </summary>
	public void Boom(Game.BoxData startbox)
	{
		BoxManager.GetInstance().all_box[x,y]=null;
		Vector2 startvi=new Vector2(startbox.X,startbox.Y);
		Vector2 endvi=new Vector2(x,y);
		float time=0;
		if(startbox.Data.GetInt("ID")>=50000)
			time=0.05f;
		else
		{
			float dis=Vector2.Distance(startvi,endvi);
			time=0.05f*dis;
		}
		Timer.DelayCallBack(time, (args)=>
		                    {
			BoxManager.GetInstance().lay_square.DestroyItem(this,false);
			string s=Data.GetString("dieFx");
			if(s!=null)
			{
				GameObject va=GameObjectManager.CreateGameObjectByPool(s,null,true);
				GameObjectManager.DestroyGameObjectByPool(va,2f);
				Box bi=BoxManager.GetInstance().all_back_box[x,y];
				Vector3 vi=bi==null?Vector3.zero:bi.transform.position;

				va.transform.localScale=Vector3.one;
				va.transform.position=vi+Vector3.up *0.03f;
			}
		});
	}
	/// <summary>
	/// Effects attach to the grid box for this layer, so only active and front layers resolve bi.
	/// The hold effect is kept until OnUIDestroy.
	/// </summary>
	public void Show(Game.BoxData boxdata=null)
	{
		string showFx=boxdata!=null?boxdata.Data.GetString("showFx"):null;
		if(showFx!=null)
		{
			Box bi=null;
			if(layer==Layer.active)
			{
				bi=BoxManager.GetInstance().all_box[x,y];
			}
			if(layer==Layer.front)
			{
				bi=BoxManager.GetInstance().all_front_box[x,y];
			}

			GameObject va=GameObjectManager.CreateGameObjectByPool(showFx,bi.GetGameObject("lay_front_eff"),true);
			GameObjectManager.DestroyGameObjectByPool(va,2f);

			va.transform.GetComponent<RectTransform>().localPosition=Vector3.zero;
			va.GetComponent<RectTransform>().anchoredPosition=Vector2.zero;
			va.transform.localScale=Vector3.one;
		}

		string holdFx=boxdata!=null?boxdata.Data.GetString("holdFx"):null;
		if(holdFx!=null)
		{
			Box bi=null;
			if(layer==Layer.active)
			{
				bi=BoxManager.GetInstance().all_box[x,y];
			}
			if(layer==Layer.front)
			{
				bi=BoxManager.GetInstance().all_front_box[x,y];
			}

			holdFX=GameObjectManager.CreateGameObjectByPool(holdFx,bi.GetGameObject("lay_back_eff"),true);
			holdFX.transform.GetComponent<RectTransform>().localPosition=Vector3.zero;
			holdFX.GetComponent<RectTransform>().anchoredPosition=Vector2.zero;
			holdFX.transform.localScale=Vector3.one;
		}
	}
	/// <summary>
	/// Plays dieFx at its own cell, then slides to the target back cell over 0.3 s with an InBack
	/// ease.
	/// </summary>
	public void Merge()
	{
		Box target=BoxManager.GetInstance().all_back_box[target_x,target_y];
		string s=Data.GetString("dieFx");
		
		
		if(s!=null)
		{
			GameObject va=GameObjectManager.CreateGameObjectByPool(s,null,true);
			GameObjectManager.DestroyGameObjectByPool(va,2f);
			Box bi=BoxManager.GetInstance().all_back_box[x,y];
			Vector3 vi=bi==null?Vector3.zero:bi.transform.position;
			
			va.transform.localScale=Vector3.one;
			va.transform.position=vi+Vector3.up *0.03f;
		}
		
		AnimSystem.Move(gameObject, transform.localPosition, target.transform.localPosition,  0.0f, 0.3f, true, InterpType.InBack, false, RepeatType.Once, -1, null);
	}
	/// <summary>
	/// Only active-layer boxes show a count; zero or negative hides it.
	/// </summary>
	public void SetNum(int num)
	{
		if(layer==Layer.active)
		{
			SetActive("txt_num",num>0);
			SetText("txt_num",num+"");
		}
	}
	/// <summary>
	/// Outlines a group: each side is hidden when a box in boxList sits next to it there. Up is y+1
	/// and down is y-1.
	/// </summary>
	public void SetBorder(List<Box> boxList)
	{
		SetActive("border_up", true);
		SetActive("border_down", true);
		SetActive("border_left", true);
		SetActive("border_right", true);

		for (int i = 0; i < boxList.Count; i++)
		{
			if (boxList[i].x == x - 1 && boxList[i].y == y)
			{
				SetActive("border_left", false);
			}
			if (boxList[i].x == x + 1 && boxList[i].y == y)
			{
				SetActive("border_right", false);
			}
			if (boxList[i].x == x && boxList[i].y == y - 1)
			{
				SetActive("border_down", false);
			}
			if (boxList[i].x == x && boxList[i].y == y + 1)
			{
				SetActive("border_up", false);
			}
		}
	}
	public void ClearBoder()
	{
		SetActive("border_up", false);
		SetActive("border_down", false);
		SetActive("border_left", false);
		SetActive("border_right", false);
	}	
	/// <summary>
	/// These values also serve as sorting-order bases, spaced so that lower layers draw beneath
	/// higher ones.
	/// </summary>
	public enum Layer
	{
		none=1,
		back=3,
		active=5,
		front=12
	}
}
