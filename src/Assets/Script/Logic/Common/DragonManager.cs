/*
 * Drives the dragon models on the game screen through static state. InitDragon creates a host
 * object carrying this component, a seated dragon, a flight-path prefab and a skill dragon. The
 * host's Update then periodically flies a separate pooled dragon from node to node along the path.
 * UseSkill and PlayDragonFX send the skill dragon out and back. Dispose returns the seated dragon,
 * the flying dragon and the path to the pool, and the gift-dragon methods manage one more
 * independent instance. All dragons come from and return to GameObjectManager's pool.
 */
using UnityEngine;

public class DragonManager : MonoBehaviour
{
    private static bool c_openDragon = true;  //龙开关、


    private static Vector3 c_dragonHeadPos = new Vector3(459.6f, -264.4f, 286.6f);  //坐姿 龙头 台词
    private static Vector3 c_dragonHeadRot = new Vector3(27.1f, -157.7f, -0.4f);  //坐姿 龙头 台词

    /// <summary>
    /// Also sets the tween lengths in MyDragonMove: the move takes c_moveStep - 1 seconds, the
    /// scale takes c_moveStep seconds and the rotation takes c_moveStep * 0.2 seconds.
    /// </summary>
    private float c_moveStep = 5f;  //移动步频

    private static string anim_FlyIdel = "Fly Idle";  //飞行中站着
    private static Vector3 v3_skillDragonPosFrom = new Vector3(1.5f, 0f, 0f);  //使用技能时，龙飞向的坐标
    private static Vector3 v3_skillDragonRotFrom = new Vector3(2.7f, -163f, 0f);  //使用技能时，龙飞向的角度
    private static Vector3 v3_skillDragonPosTo = new Vector3(0.421f, 0f, 0f);  //使用技能时，龙释放大作战技能，飞向中场附近
    private static Vector3 v3_skillFXPos = new Vector3(0f, 0.741f, 0.357f);
    public static float m_skillFXDelay = 0.5f;  //延迟效果播放


    private static GameObject dragonManager;  //创建的实例
    private static string myDragonName;  //龙的id
    private static GameObject myDragon;
    private static Animator myDragonAni;  //坐姿的龙的控制器
    private static GameObject dragonNode;  //龙飞起来的飞行路线
    private static GameObject skillDragon;  //技能中龙
    private static Animator skillDragonAni;  //技能中龙
    private static DragonNode nowDragonNode;  //龙的飞行路线，一个个节点
    private static GameObject myDragonFly;
    private static Animator myDragonAniFly;
    /// <summary>
    /// Starts at 0, so the first Update after InitDragon flies the dragon at once.
    /// </summary>
    private float moveTimer;  //龙移动的计时器
    private static GameObject giftDragon;  //梦幻蛋礼包界面动龙
    private static Vector3 v3_giftDragonPos = new Vector3(0.04f, -0.4f, -0.5f);  //动龙坐标
    private static Vector3 v3_giftDragonRot = new Vector3(-4.3f, 208.5f, 0f);  //动龙角度

    void Update()
    {
        if (this.moveTimer > 0)
        {
            this.moveTimer -= Time.deltaTime;
            return;
        }

        // Random.Range(20, 100) returns an int from 20 to 99, and integer division by 20 gives 1
        // to 4. With 57, for example, 57 / 20 = 2 and the wait is 7 seconds, so each hop waits 6
        // to 9 seconds.
        this.moveTimer = this.c_moveStep + Random.Range(20, 100) / 20;
        this.MyDragonMove();
    }

    void OnGUI()
    {
        if (!c_openDragon)
        {
            return;
        }


    }

    /// <summary>
    /// 初始化一只龙
    /// </summary>
    public static void InitDragon(string dragonName)
    {
        // The host is created before the switch is checked, and because the field is static it is
        // created only once.
        if (dragonManager == null)
        {
            dragonManager = new GameObject();  //创建一个实例
            dragonManager.name = "DragonManager";
            dragonManager.AddComponent<DragonManager>();  //挂载DragonManager脚本
        }

        if (!c_openDragon)
        {
            return;
        }
        myDragonName = dragonName;  //赋值dragonid
        // The seated dragon is reused across calls, but its placement and animation below are
        // applied again each time.
        if (myDragon == null)
        {
            myDragon = GameObjectManager.CreateGameObjectByPool(myDragonName);  //创建一只龙，槽位到static中
        }
        myDragon.transform.eulerAngles = c_dragonHeadRot;
        // The parent is the lay_top child of the open GameUIWindow, so that window must exist
        // before this call.
        myDragon.transform.SetParent(UIManager.GetUI<GameUIWindow>().GetGameObject("lay_top").transform);
        myDragon.transform.localScale = Vector3.one * 500;  //缩放到1：500
        myDragon.transform.localPosition = c_dragonHeadPos;
        myDragon.GetComponent<DragonFollowFX>().SetFXScale(0.52f);  //龙附属的拖尾特效，缩放0.52
        myDragonAni = myDragon.GetComponent<Animator>();
        myDragonAni.Play("Breath Fire End", 0, 0);

        // A new path object is created on each call, and MyDragonMove reads its first DragonNode.
        dragonNode = GameObjectManager.CreateGameObjectByPool("DragonNode");  //创建一只龙的节点
        // InitSkillDragon spawns from myDragonName, so it depends on the assignment above.
        InitSkillDragon(dragonName);
    }
    /// <summary>
    /// 初始化技能中的龙
    /// </summary>
    public static void InitSkillDragon(string dragonName)
    {
        if (!c_openDragon)
        {
            return;
        }
        // Destroying the previous skill dragon first keeps only one alive.
        if (skillDragon != null)
        {
            GameObjectManager.DestroyGameObjectByPool(skillDragon);
        }
        // The spawn uses the static myDragonName, not the dragonName parameter.
        skillDragon = GameObjectManager.CreateGameObjectByPool(myDragonName);  //每次创建一只龙
        skillDragon.transform.position = v3_skillDragonPosFrom;
        skillDragon.transform.eulerAngles = v3_skillDragonRotFrom;
        skillDragon.transform.localScale = Vector3.one;
        skillDragon.GetComponent<DragonFollowFX>().SetFXScale(0f);
        skillDragonAni = skillDragon.GetComponent<Animator>();
        skillDragonAni.Play("Fly L");
    }
    /// <summary>
    /// 龙在游戏界面里飞
    /// </summary>
    public void MyDragonMove()
    {
        if (!c_openDragon || dragonNode == null || myDragonName == null)
        {
            return;
        }

        // On the first hop the flying dragon is spawned on the path's first DragonNode and copies
        // that node's position, scale and rotation.
        if (nowDragonNode == null)
        {
            nowDragonNode = dragonNode.GetComponentInChildren<DragonNode>();  //创建第一个龙的节点
            myDragonFly = GameObjectManager.CreateGameObjectByPool(myDragonName);  //创建飞行的龙
            myDragonFly.transform.position = nowDragonNode.transform.position;
            myDragonFly.transform.localScale = nowDragonNode.transform.localScale;
            myDragonFly.GetComponent<DragonFollowFX>().SetFXScale(0);
            myDragonFly.transform.rotation = nowDragonNode.transform.rotation;
            myDragonAniFly = myDragonFly.GetComponent<Animator>();
            myDragonAniFly.Play(anim_FlyIdel);
        }
        // GetOneNextAnimName also picks the random successor index that GetOneNextNode reads, so
        // it must run first.
        myDragonAniFly.CrossFade(nowDragonNode.GetOneNextAnimName(), 0.5f);
        DragonNode next = nowDragonNode.GetOneNextNode();  //龙的下一个节点

        //修正坐标方向
        Vector2 v2Move = Vector3.Normalize(next.transform.position - nowDragonNode.transform.position);
        // Rounds each axis of the direction to -1, 0 or 1 by adding or subtracting 0.5 and then
        // truncating. For example, 0.8 becomes 1, 0.3 becomes 0, -0.3 becomes 0 and -0.8 becomes
        // -1.
        if (v2Move.x > 0)
        {
            v2Move.x = (int)(v2Move.x + 0.5f);
        }
        else
        {
            v2Move.x = (int)(v2Move.x - 0.5f);
        }
        if (v2Move.y > 0)
        {
            v2Move.y = (int)(v2Move.y + 0.5f);
        }
        else
        {
            v2Move.y = (int)(v2Move.y - 0.5f);
        }
        // Diagonal moves, where both axes are nonzero, match neither branch and keep a zero
        // rotation.
        Vector3 v3Rot = Vector3.zero;
        if (v2Move.x == 0)  //x轴不变 y轴变化
        {
            if (v2Move.y == 1)  //y轴往上
            {
                v3Rot.x = 270;
                v3Rot.y = 180;
            }
            else  //y轴往下
            {
                v3Rot.x = 90;
                v3Rot.y = 180;
            }
        }
        if (v2Move.y == 0)  //y轴不变 x轴变化
        {
            if (v2Move.x == 1)  //x轴往右
            {
                v3Rot.x = 0;
                v3Rot.y = 90;
            }
            else  //x轴往左
            {
                v3Rot.x = 0;
                v3Rot.y = 270;
            }
        }

        nowDragonNode = next;
        // The 4-second move ends before the next hop, which comes at least 6 seconds later. On
        // completion the dragon turns to a fixed heading and crossfades back to idle.
        AnimSystem.Move(myDragonFly, null, nowDragonNode.transform.position, 0, this.c_moveStep - 1, true,
        InterpType.InoutQuad, false, RepeatType.Once, -1, null, delegate(object[] o)
        {
            if (myDragonFly != null)
            {
                AnimSystem.Rotate(myDragonFly, null, new Vector3(0, 153.63f, 0), this.c_moveStep * 0.1f);
                myDragonAniFly.CrossFade(anim_FlyIdel, 1f);
            }

        });
        AnimSystem.Scale(myDragonFly, null, nowDragonNode.transform.localScale, this.c_moveStep);
        AnimSystem.Rotate(myDragonFly, null, v3Rot, this.c_moveStep * 0.2f);
    }
    /// <summary>
    /// 使用技能动画
    /// </summary>
    public static void UseSkill()
    {
        // Returns early until InitSkillDragon has run.
        if (skillDragonAni == null)
        {
            return;
        }

        skillDragonAni.Play("Fly L");
        skillDragon.transform.eulerAngles = v3_skillDragonRotFrom;
        // The dragon flies toward mid-field over m_skillFXDelay + 0.2 seconds, which is 0.7
        // seconds by default, and then goes idle.
        AnimSystem.Move(skillDragon, v3_skillDragonPosFrom, v3_skillDragonPosTo, 0f, m_skillFXDelay + 0.2f, true, InterpType.Default, false, RepeatType.Once, -1, null, delegate (object[] o)
        {
            skillDragonAni.CrossFade("Fly Idle", 0.5f);
        });
    }
    /// <summary>
    /// 使用技能后，播放龙喷eggbox特效
    /// </summary>
    public static Vector3 PlayDragonFX()
    {
        // Returns Vector3.zero before a skill dragon exists, so callers get the origin in that
        // case.
        if (skillDragon == null || skillDragonAni == null)
        {
            return Vector3.zero;
        }
        // This fixed effect point goes to BoxManager for btn_useSkill and is also returned to the
        // caller.
        Vector3 v3Pos = new Vector3(0.2512f, 0.7153f, -0.5383f);

        skillDragonAni.CrossFade("Fly Attack FireBall", 0.1f);
        // After the fireball, running tweens are stopped so the return flight over 1 second starts
        // from wherever the dragon is.
        Timer.DelayCallBack(0.7f, delegate (object[] o)
        {
            skillDragonAni.CrossFade("Fly R", 0.5f);
            AnimSystem.StopAnim(skillDragon);
            AnimSystem.Move(skillDragon, v3_skillDragonPosTo, v3_skillDragonPosFrom, 0f, 1, true);
        });

        BoxManager.GetInstance().SetUIPos("btn_useSkill", v3Pos);
        return v3Pos;
    }
    /// <summary>
    /// 清除动龙
    /// </summary>
    public static void Dispose()
    {
        if (myDragon != null)
        {
            AnimSystem.StopAnim(myDragon);
            GameObjectManager.DestroyGameObjectByPool(myDragon);
            myDragon = null;
            // Clearing the name and node makes MyDragonMove return early, and the next InitDragon
            // starts the flight again at the first node.
            myDragonName = null;
            nowDragonNode = null;
        }
        // The skill dragon and the host object are not released here.
        if (dragonNode != null)
        {
            GameObjectManager.DestroyGameObjectByPool(dragonNode);
            dragonNode = null;
        }
        if (myDragonFly != null)
        {
            AnimSystem.StopAnim(myDragonFly);
            GameObjectManager.DestroyGameObjectByPool(myDragonFly);
            myDragonFly = null;
        }

    }
    /// <summary>
    /// 创建梦幻蛋礼包动龙
    /// </summary>
    public static GameObject CreatGiftDragon(string dragonName)
    {
        // Each call replaces the stored reference, and only the latest instance is cleared by
        // ClearGiftDragon.
        giftDragon = GameObjectManager.CreateGameObjectByPool(dragonName);
        giftDragon.transform.localScale = Vector3.one;
        giftDragon.transform.position = v3_giftDragonPos;
        giftDragon.transform.eulerAngles = v3_giftDragonRot;
        giftDragon.GetComponent<DragonFollowFX>().SetFXScale(0);
        return giftDragon;
    }
    public static void PlayGiftDragonAnim()
    {
        // CreatGiftDragon must run first so that giftDragon is set.
        giftDragon.GetComponent<Animator>().Play("Fly Idle");
    }
    /// <summary>
    /// 清除动龙
    /// </summary>
    public static void ClearGiftDragon()
    {
        if(giftDragon!=null)
        {
            GameObjectManager.DestroyGameObjectByPool(giftDragon);
            giftDragon = null;
        }
    }
}
