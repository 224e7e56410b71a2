/*
 * Plays short popup and flight animations for a board game window. OnOpen caches the anchor nodes;
 * PlayShowNumAnim then chains three 0.3-second tween stages through Pass2, Pass3 and AnimEnd,
 * which closes the window. The other Play*Anim methods spawn a pooled icon or effect at a board
 * box's world position and pass it to PlayShowTextureAnim, whose stages TexturePass2 and
 * TexturePass3 follow via AnimSystem callbacks carrying the object and target in an object array.
 * TexturePass3 returns the object to the pool, shows an arrival effect for one second and plays a
 * sound limited by a timer that Update counts down.
 */
using static Game;
using UnityEngine;
using UnityEngine.UI;

public class ShowTextWindow : UIWindowBase
{
    private const string c_constShowTextureName = "ShowTexture";
    private const string c_soulFlyFXName        = "Effect_longhunfeixing";
    private const string c_powerFxName          = "Effect_Loongshouji";
    private const string c_timeFxName           = "Effect_naozhong";
    private const string c_diamondFxName        = "Effect_zuanshi";
    private const string c_pumpkinFxName        = "Effect_nanguafeixing";
    private const string c_candyFxName          = "Effect_tangguofeixing";
    /// <summary>
    /// World-space flight targets passed as toPos; c_dragonSoulPos is also the fallback when
    /// PlayDragonSoulAnim gets no target.
    /// </summary>
    private static Vector3 c_dragonSoulPos      = new Vector3(0.486f, 0.7438f, 0.26f);
    private static Vector3 c_gatherTimePos      = new Vector3(-0.387f,0.878f,0.26f);
    private static Vector3 c_gatherDiamondPos   = new Vector3(0.3481f,0.8746f,0.459f);


    /// <summary>
    /// Icon sprites are drawn at this value plus one, or plus two for the extra layer, so the extra
    /// layer renders above the main icon.
    /// </summary>
    private const int c_gameUIWindowOrder = 11;

    private GameObject go_posShowNum = null;       // 精灵文本生成位置
    private GameObject go_showNum    = null;       // 精灵文本
    private Text       t_showNum     = null;       // 精灵文本的文本
    /// <summary>
    /// Reused for every popup; PlayShowNumAnim overwrites all four channels before assigning it.
    /// </summary>
    private Color      numColor      = new Color();
    /// <summary>
    /// Targets of the three popup move stages, applied in order by PlayShowNumAnim, Pass2 and
    /// Pass3.
    /// </summary>
    private Vector3    moveToPos1    = new Vector3(48f, 187f, 0f);
    private Vector3    moveToPos2    = new Vector3(60f, 226f, 0f);
    private Vector3    moveToPos3    = new Vector3(55f, 290f, 0f);

    private const string c_AchievedGoalsFXName = "Effect_shoujilongdan";
    private GameObject   go_showTexturePos       = null;
    /// <summary>
    /// Shared by the power, pumpkin and candy flights.
    /// </summary>
    private Vector3      c_dragonPowerPos        = new Vector3(0.523f,0.668f,0.26f);

    public ShowTextWindow() : base()
    {
    }

    public override void OnOpen()
    {
        // Both lookups must run before any Play method, because those methods dereference the
        // cached nodes.
        FindShowNumNode();
        FindShowTextureNode();
    }

    public override void OnRefresh()
    {
    }

    /// <summary>
    /// 加载精灵文本
    /// </summary>
    private void FindShowNumNode()
    {
        go_posShowNum = GetGameObject("NumPos");
        go_posShowNum.transform.localPosition = Vector3.zero;
        go_showNum    = GetGameObject("ShowNum");
        go_showNum.transform.localPosition    = Vector3.zero;
        // Zero scale keeps the label invisible until the first stage scales it up to one.
        go_showNum.transform.localScale       = Vector3.zero;
        t_showNum     = go_showNum.GetComponent<Text>();
    }

    /// <summary>
    /// Stage one of the popup: sets the text and color, places the anchor at the given world
    /// position, then over 0.3s moves the label to moveToPos1 while scaling 0 to 1 and fading in.
    /// FontColor's x, y, z become r, g, b with alpha 1, so (1, 0.5, 0) gives r=1, g=0.5, b=0.
    /// </summary>
    public void PlayShowNumAnim(int score , Vector3 position , Vector3 FontColor)
    {
        t_showNum.text = score.ToString();
        numColor.r = FontColor.x;
        numColor.g = FontColor.y;
        numColor.b = FontColor.z;
        numColor.a = 1f;
        go_posShowNum.transform.position = position;
        t_showNum.color = numColor;
        //位移
        AnimSystem.Move(go_showNum , null , moveToPos1 , 0 , 0.3f , true , InterpType.OutCubic , false , RepeatType.Once , -1 , null , Pass2);
        //缩放
        AnimSystem.Scale(go_showNum , null , Vector3.one , 0.3f , InterpType.OutCubic , false , RepeatType.Once , -1 , 0);
        //淡入
        AnimSystem.UguiAlpha(go_showNum , null , 1f , 0.3f , 0 , InterpType.Default , true);
    }

    /// <summary>
    /// Stage two, started by the stage-one move callback: another 0.3s move to moveToPos2.
    /// </summary>
    public void Pass2( params object[] arg)
    {
        //位移
        AnimSystem.Move(go_showNum , null , moveToPos2 , 0 , 0.3f , true , InterpType.Default , false , RepeatType.Once , -1 , null , Pass3);
    }

    /// <summary>
    /// Stage three: a 0.3s move to moveToPos3, shrink to 0.9 and fade from 1 to 0; the fade's
    /// callback ends the popup.
    /// </summary>
    public void Pass3( params object[] arg)
    {
        //位移
        AnimSystem.Move(go_showNum , null , moveToPos3 , 0 , 0.3f , true , InterpType.Default , false , RepeatType.Once , -1);
        //缩放
        AnimSystem.Scale(go_showNum , null , Vector3.one * 0.9f , 0.3f , InterpType.Default , false , RepeatType.Once , -1 , 0);
        //淡出
        AnimSystem.UguiAlpha(go_showNum , 1f , 0f , 0.3f , 0 , InterpType.Default , true , false , RepeatType.Once, -1 , AnimEnd);
    }

    /// <summary>
    /// Stops leftover tweens, then closes this whole window, so a window shows one popup run of
    /// about 0.9 seconds in total.
    /// </summary>
    public void AnimEnd(params object[] arg)
    {
        AnimSystem.StopAnim(go_showNum);
        UIManager.CloseUIWindow(this);
    }

    /// <summary>
    /// 加载星星ICON
    /// </summary>
    private void FindShowTextureNode()
    {
        go_showTexturePos          = GetGameObject("TexturePos");
        go_showTexturePos.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 播放集齐目标的动画
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="boxDatas"></param>
    public void PlayAchievedGoalsAnim(string ID, BoxData boxDatas, float time)
    {
        // The box's "coll" string selects the data entry; m_icon is the texture path and m_key,
        // parsed as an int, picks the target through GetCubsPos.
        LegendDataGenerate LDG = DataGenerateManager<LegendDataGenerate>.GetData(boxDatas.Data.GetString("coll"));
        Texture2D MyTexture = ResourceManager.Load(LDG.m_icon) as Texture2D;
        // Uses the whole texture with a centered pivot.
        Sprite icon = Sprite.Create(MyTexture, new Rect(0, 0, MyTexture.width, MyTexture.height), Vector2.one * 0.5f);

        Box start = BoxManager.GetInstance().all_back_box[boxDatas.X, boxDatas.Y];
        Vector3 startPosition = start.transform.position;

        Vector3 topos = BoxManager.GetInstance().GetCubsPos(int.Parse(LDG.m_key));

        GameObject animobj = GameObjectManager.CreateGameObjectByPool(c_constShowTextureName, go_showTexturePos, true);
        animobj.transform.localScale = Vector3.one;
        SpriteRenderer raSprite = animobj.GetComponentInChildren<SpriteRenderer>();
        raSprite.sprite = icon;
        raSprite.sortingOrder = c_gameUIWindowOrder+1;
        PlayShowTextureAnim(animobj, startPosition, topos, time);

        //电视蜡烛游戏点
        int showIcon = int.Parse(LDG.m_icon);
        // Only icons whose numeric value is 10000 through 10006 get a second layer, loaded from
        // the same path plus "_0" and flown along the same path. m_icon must parse as an int here
        // or int.Parse throws.
        if (showIcon > 9999 && showIcon < 10007)
        {
            Texture2D MyTexture1 = ResourceManager.Load(LDG.m_icon + "_0") as Texture2D;
            Sprite icon1 = Sprite.Create(MyTexture1, new Rect(0, 0, MyTexture1.width, MyTexture1.height), Vector2.one * 0.5f);
            GameObject animobj1 = GameObjectManager.CreateGameObjectByPool(c_constShowTextureName, go_showTexturePos, true);
            animobj1.transform.localScale = Vector3.one;
            SpriteRenderer raSprite1 = animobj1.GetComponentInChildren<SpriteRenderer>();
            raSprite1.sprite = icon1;
            raSprite1.sortingOrder = c_gameUIWindowOrder+2;
            PlayShowTextureAnim(animobj1, startPosition, topos, time);
        }
    }
    /// <summary>
    /// 播放龙魂动画
    /// </summary>
    /// <param name="boxDatas"></param>
    /// <param name="time"></param>
    /// <param name="toPos"></param>
    /// <param name="fxName"></param>
    public void PlayDragonSoulAnim(BoxData boxDatas, float time, Vector3 toPos = default(Vector3), string fxName = "Effect_longhunfeixing")
    {
        // A caller passing Vector3.zero explicitly also gets c_dragonSoulPos, because it cannot be
        // told apart from the default.
        if (toPos == default(Vector3))
        {
            toPos = c_dragonSoulPos;
        }
        Box start = BoxManager.GetInstance().all_back_box[boxDatas.X, boxDatas.Y];
        Vector3 startPosition = start.transform.position;
        // The effect is taken from the pool under the texture anchor and flown like an icon, so it
        // also gets the arrival effect and sound in TexturePass3.
        GameObject animobj = GameObjectManager.CreateGameObjectByPool(fxName, go_showTexturePos, true);
        animobj.transform.localScale = Vector3.one;       
        PlayShowTextureAnim(animobj, startPosition, toPos, time);
    }
    /// <summary>
    /// 播放龙炎动画
    /// </summary>
    /// <param name="boxDatas"></param>
    /// <param name="time"></param>
    public void PlayDragonPowerAnim(BoxData boxDatas, float time)
    {
        PlayDragonSoulAnim(boxDatas, time, c_dragonPowerPos, c_powerFxName);
    }
    /// <summary>
    /// 播放龙晶动画
    /// </summary>
    /// <param name="boxDatas"></param>
    /// <param name="time"></param>
    public void PlayGatherTimeAnim(BoxData boxDatas , float time)
    {
        PlayDragonSoulAnim(boxDatas , time , c_gatherTimePos , c_timeFxName);
    }
    /// <summary>
    /// 播放收集钻石动画
    /// </summary>
    /// <param name="boxDatas"></param>
    /// <param name="time"></param>
    public void PlayGatherDiamondAnim(BoxData boxDatas , float time)
    {
        PlayDragonSoulAnim(boxDatas , time , c_gatherDiamondPos , c_diamondFxName);
    }
    /// <summary>
    /// 播放南瓜飞行动效
    /// </summary>
    /// <param name="boxDatas"></param>
    /// <param name="time"></param>
    public void PlayGatherpumpkinAnim(BoxData boxDatas, float time)
    {
        PlayDragonSoulAnim(boxDatas, time, c_dragonPowerPos, c_pumpkinFxName);
    }
    /// <summary>
    /// 播放糖果飞行动效
    /// </summary>
    /// <param name="boxDatas"></param>
    /// <param name="time"></param>
    public void PlayGatherCandyAnim(BoxData boxDatas, float time)
    {
        PlayDragonSoulAnim(boxDatas, time, c_dragonPowerPos, c_candyFxName);
    }

    /// <summary>
    /// 播放发光动画
    /// </summary>
    private void PlayShowTextureAnim(GameObject animObject, Vector3 fromPos, Vector3 toPos, float time)
    {
        // The object and target travel through the callback chain as arg; TexturePass2 and
        // TexturePass3 read them back by index.
        object[] arg = new object[] {animObject, toPos};
        // Stage one: a 0.4s nudge of (0.1, -0.05, 0) from the start with scale growing from 1 to
        // 1.1, then the move callback starts TexturePass2.
        AnimSystem.Move(animObject, fromPos, fromPos + new Vector3(0.1f, -0.05f, 0), 0, 0.4f, false, InterpType.InCubic, false, RepeatType.Once, -1, default(AnimCallBack), TexturePass2, arg);
        AnimSystem.Scale(animObject, Vector3.one, Vector3.one * 1.1f, 0.4f, InterpType.OutCubic, false, RepeatType.Once, -1, 0f);
    }

    public void TexturePass2(params object[] arg)
    {
        GameObject animObject = arg[0] as GameObject;
        // A boxed Vector3 unboxes through the nullable cast; any other value falls back to the
        // world origin.
        Vector3    toPos      = (arg[1] as Vector3?).HasValue ? (arg[1] as Vector3?).Value : Vector3.zero;
        // Control values for the quadratic Bezier path used by the 0.5-second flight to toPos.
        float[]    bezierControl = new float[] { 0.4f, 0f };
        AnimSystem.BezierMove(animObject, animObject.transform.position , toPos , 0.5f , bezierControl , 0, InterpType.InOutExpo , false , PathType.Bezier2, TexturePass3,arg);
        AnimSystem.Move(animObject, animObject.transform.position, toPos, 0, 0.5f, false, InterpType.Default, false, RepeatType.Once, -1, default(AnimCallBack), TexturePass3, arg);
        // Keeps the scale at 1.1 during the flight.
        AnimSystem.Scale(animObject, Vector3.one * 1.1f, Vector3.one * 1.1f, 1.5f, InterpType.InoutCubic, false, RepeatType.Once , -1, 0f);
    }

    public void TexturePass3(params object[] arg)
    {
        GameObject animObject = arg[0] as GameObject;
        AnimSystem.StopAnim(animObject);
        // The arrival effect is placed where the flown object ended before that object goes back
        // to the pool.
        GameObject animObject2 = GameObjectManager.CreateGameObjectByPool(c_AchievedGoalsFXName);
        animObject2.transform.position = animObject.transform.position;
        object[] arg2 = new object[1];
        arg2[0] = animObject2;
        GameObjectManager.DestroyGameObjectByPool(animObject);
        this.PlayTargetAudio(animObject);
        // arg2 carries the effect to DestroyFX, which returns it to the pool one second later.
        Timer.DelayCallBack(1.0f, DestroyFX, arg2);
    }

    void DestroyFX(params object[] arg)
    {
        GameObject animObject2 = (GameObject)arg[0];
        GameObjectManager.DestroyGameObjectByPool(animObject2);
    }

    private static readonly string c_targetSound = "gettg";
    private float n_targetSoundLocktimer = 0f;
    private float c_targetSoundLocktimer = 0.5f;

    private void PlayTargetAudio(GameObject go)
    {
        // Objects named like the power effect land without the sound.
        if (go.name == c_powerFxName)
            return;
        // 尝试播放“纪念币增加”音效
        if (n_targetSoundLocktimer <= 0)
        {
            PlayAudio.PlayFX(c_targetSound);
            n_targetSoundLocktimer = c_targetSoundLocktimer;
        }
    }

    private void Update()
    {
        // Counts the lock down by frame time; once it reaches zero or below, the next arrival may
        // play the sound.
        if (n_targetSoundLocktimer > 0)
            n_targetSoundLocktimer -= Time.deltaTime;
    }
}
