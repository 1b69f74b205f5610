/*
 * Measures the visible world rectangle from the game camera in Awake, places the four boundary
 * walls around it and derives a horizontal line above the top edge where viruses spawn. Static
 * helpers set one axis of a transform's world position and clone an object into the game area,
 * parented to the GameArea singleton unless another parent is given. Other code reads the stored
 * ranges after Awake has run, and Shock shakes the whole area with values from GameConfig.
 */
using DG.Tweening;
using UnityEngine;


public static class GameAreaEx
{
    /// <summary>
    /// Transform.position returns a Vector3 struct copy, so each helper edits one component of that
    /// copy and writes the whole vector back.
    /// </summary>
    public static void SetPostionX(this Transform self, float v)
    {
        var p = self.position;
        p.x = v;
        self.position = p;
    }
    public static void SetPostionY(this Transform self, float v)
    {
        var p = self.position;
        p.y = v;
        self.position = p;
    }
    public static void SetPostionZ(this Transform self, float v)
    {
        var p = self.position;
        p.z = v;
        self.position = p;
    }

    public static GameObject CreateObjInGameArea(this Component self, Vector3 pos, Transform parent=null)
    {
        return CreateObjInGameArea(self.gameObject, pos, parent);
    }
    public static GameObject CreateObjInGameArea(this GameObject self, Vector3 pos, Transform parent = null)
    {
        // With a null parent the clone goes under GameArea's transform; SetActive(true) makes it
        // active even when the source object is inactive.
        var ans = GameObject.Instantiate(self, parent == null ? SingleMono<GameArea>.Instance.transform : parent);
        ans.transform.position = pos;
        ans.SetActive(true);
        return ans;
    }
    /// <summary>
    /// A call with only a position binds to this overload, because C# prefers the candidate that
    /// needs no default arguments.
    /// </summary>
    public static GameObject CreateObjInGameArea(this Component self, Vector3 pos)
    {
        return CreateObjInGameArea(self.gameObject, pos, null);
    }
}
public class GameArea : SingleMono<GameArea>
{


    public Camera gameCamera;


    [Header("PlayerEnterPoint")]
    public Transform PlayerEnterPoint;
    public Transform PlayerOpenUIPoint;

    internal Vector2 xRangeWorld;
    internal Vector2 yRangeWorld;
    /// <summary>
    /// virus刷新的范围比游戏范围小一些
    /// </summary>
    public float InsRangeShrink = 0.2f;
    /// <summary>
    /// 每一层多一些y
    /// </summary>
    public float InsRangeAddY = 1;
    /// <summary>
    /// 刷新范围
    /// </summary>
    internal Vector2 insVirusRangeA, insVirusRangeB;

    public float sideWallOffset = 0.2f;
    public Transform sideWallL;
    public Transform sideWallR;
    public Transform WallU;
    public Transform WallD;
    public float wallDOffset;
    internal Animator ani;

    public override SingleMode singleMode => SingleMode.Replace_Old2New;

    public void Shock()
    {
        var config = SingletonConfigInResource<GameConfig>.Instance;
        transform.DOShakePosition(config.Shock_during, config.Shock_strength, config.Shock_force).OnComplete(() =>
        {
            // The shake is undone by setting the local position to zero rather than to a stored
            // start position.
            transform.localPosition = Vector3.zero;
        });
    }
    protected override bool Awake()
    {
        if (!base.Awake())
            return false;

        // Screen pixel (0,0) is the bottom-left corner and (width, height) the top-right, so
        // xRangeWorld holds (left, right) and yRangeWorld holds (bottom, top) in world units.
        var p0_ = gameCamera.ScreenToWorldPoint(Vector3.zero);
        var p1_ = gameCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        xRangeWorld = new Vector2(p0_.x, p1_.x);
        yRangeWorld = new Vector2(p0_.y, p1_.y);
        // Example: left -3, right 3, top 5, shrink 0.2 and addY 1 give a spawn line from (-2.8, 6)
        // to (2.8, 6).
        insVirusRangeA = new Vector2(xRangeWorld.x + InsRangeShrink, yRangeWorld.y + InsRangeAddY);
        insVirusRangeB = new Vector2(xRangeWorld.y - InsRangeShrink, yRangeWorld.y + InsRangeAddY);

        // Side walls sit sideWallOffset outside the left and right edges, the bottom wall is
        // wallDOffset from the bottom edge, and the top wall sits on the top edge.
        sideWallL.SetPostionX(xRangeWorld.x - sideWallOffset);
        sideWallR.SetPostionX(xRangeWorld.y + sideWallOffset);
        WallD.SetPostionY(yRangeWorld.x + wallDOffset);
        WallU.SetPostionY(yRangeWorld.y);

        ani = GetComponent<Animator>();
        return true;
    }
    public void ResetVirusToTop(VirusCommon virus)
    {
        // Moves the virus one unit above the top edge, keeping its x, and marks it as inside the
        // area again.
        virus.transform.SetPostionY(yRangeWorld.y + 1);
        virus.inGameArea = true;
    }

    private void OnDrawGizmosSelected()
    {
        // Drawn only while the object is selected in the editor; both ends are zero until Awake
        // has run.
        Gizmos.DrawLine(insVirusRangeA, insVirusRangeB);

    }



}
