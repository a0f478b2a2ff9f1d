/*
 * Builds the battle field in stages. Callers pass prefabs, speed, direction, position and lifespan
 * through the Set methods, then call RequestCreate once. Creation runs as a coroutine hosted by
 * BattleManager and spreads the scrolling map, sky dome, camera locator and tank locator over
 * several frames. When the last step ends, IsLoaded turns true and Artifacts holds the scroller,
 * sky dome rotation, camera controller, tank locator and map effect controller. The Set methods
 * must be called before RequestCreate, because each step reads them when it runs.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.InGame {
public class FieldBuilder {

    private BattleObjectLife lifespan;

    private float scrollSpeed;
    private bool scrollToForward = true;

    /// <summary>
    /// 背景ブロック数
    /// </summary>
    private uint frontBlockNum;

    /// <summary>
    /// 背景ブロック
    /// </summary>
    private GameObject[] backGroundPrefabs;

    /// <summary>
    /// 初期位置
    /// </summary>
    private Vector3 vertexPosition = Vector3.zero;

    /// <summary>
    /// Clears the artifact references so nothing looks created before the coroutine fills them.
    /// </summary>
    public FieldBuilder() {
        artifacts.scroller = null;
        artifacts.skydome = null;
        artifacts.tanksLocator = null;
        artifacts.cameraController = null;
    }

    private GameObject cameraLocatorPrefab;
    private RuntimeAnimatorController cameraAnimatorOrigin;
    private GameObject tankLocatorPrefab;
    private Camera targetCamera;

    private GameObject skyDomeLocatorPrefab;
    private GameObject skyDomePrefab;

    /// <summary>
    /// Status only moves forward, from Unload to Loading to Loaded. Nothing here returns it to
    /// Unload, so one builder creates its field once.
    /// </summary>
    private enum LoadStatus {
        Unload,
        Loading,
        Loaded,
    }
    private LoadStatus status = LoadStatus.Unload;

    private FieldArtifacts artifacts;   // 生成する要素の詰め合わせ
    public FieldArtifacts Artifacts {
        get { return artifacts; }
    }

    public bool IsLoaded {
        get { return (LoadStatus.Loaded == status); }
    }

    // 必要な設定をする
    public void SetLifeSpan(BattleObjectLife lifespan) {
        this.lifespan = lifespan;
    }
    public void SetSpeed(float speed, bool isForward) {
        scrollSpeed = speed;
        scrollToForward = isForward;
    }
    public void SetPosition(Vector3 position) {
        vertexPosition = position;
    }
    public void SetBlocks(params GameObject[] blockPrefabs) {
        backGroundPrefabs = blockPrefabs;
    }

    public void SetFrontBlockNum(uint frontBlockNum) {
        this.frontBlockNum = frontBlockNum;
    }

    public void SetTankLocator(GameObject tankLocatorPrefab) {
        this.tankLocatorPrefab = tankLocatorPrefab;
    }

    public void SetCamera(GameObject cameraLocatorPrefab, RuntimeAnimatorController cameraAnimatorOrigin, Camera camera) {
        this.cameraLocatorPrefab = cameraLocatorPrefab;
        this.cameraAnimatorOrigin = cameraAnimatorOrigin;
        this.targetCamera = camera;
    }

    public void SetSkyDome(GameObject locatorPrefab, GameObject skyDomePrefab) {
        skyDomeLocatorPrefab = locatorPrefab;
        this.skyDomePrefab = skyDomePrefab;
    }

    public void RequestCreate(TeamID whose) {
        // A second request, made while loading or after loading, is ignored.
        if(status != LoadStatus.Unload) return;

        status = LoadStatus.Loading;
        // FieldBuilder is not a MonoBehaviour, so it borrows BattleManager to run the coroutine.
        BattleManager.Instance.StartCoroutine(CreateCoroutine());
    }

    private IEnumerator CreateCoroutine() {
        MapScroll scroller = CreateMap();
        // Each yield null moves the next step to the next frame, so the instantiation work is
        // spread out.
        yield return null;

        // The sky dome is passed the map root as its parent, so it is placed relative to that
        // root.
        GameObject skydomeObj = CreateSkyDome(scroller.transform);
        SkydomeRotation skydome = skydomeObj.GetComponent<SkydomeRotation>();
        yield return null;
        
        CameraSettingApplier cameraLocator = CreateCameraAttachment();
        cameraLocator.Attach(targetCamera, isFixTranform: true);
        yield return null;

        AssignLocator tankLocator = CreateTankLocator();
        Animator animator = CreateCameraAnimator(cameraLocator);

        // No yield separates this from filling Artifacts, so no other frame sees IsLoaded true
        // while the artifacts are still empty.
        status = LoadStatus.Loaded;

        artifacts.scroller = scroller;
        artifacts.skydome = skydome;
        artifacts.tanksLocator = tankLocator;
        artifacts.cameraController = cameraLocator.GetComponent<CameraController>();
        // The camera controller and the animator both come from the camera locator instance, and
        // the map effect controller comes from the tank locator instance.
        artifacts.cameraController.Initialize(targetCamera, animator, cameraAnimatorOrigin);

        artifacts.mapEffector = tankLocator.GetComponent<MapEffectController>();
    }

    private MapScroll CreateMap() {
        if(null == backGroundPrefabs) return null;

        // The root lives as long as the configured lifespan and sits at vertexPosition. The blocks
        // become its children so that MapScroll moves them in the root's local space.
        GameObject fieldRoot = BattleObjectList.CreateEmpty(lifespan);
        fieldRoot.name = "FieldRoot";
        fieldRoot.transform.position = vertexPosition;

        MapScroll map = fieldRoot.AddComponent<MapScroll>();
        Transform[] blocks = new Transform[backGroundPrefabs.Length];
        GameObject tmp = null;

        for (int i=0; i<backGroundPrefabs.Length; i++) {
            tmp = BattleObjectList.Instantiate<GameObject>(backGroundPrefabs[i], fieldRoot.transform, lifespan);
            blocks[i] = tmp.transform;
        }

        // scrollToForward picks the sign: true gives direction 1 and false gives -1, which
        // MapScroll multiplies into each frame's movement.
        map.Initialize(
            direction: (scrollToForward) ? 1.0f : -1.0f,
            speed: scrollSpeed,
            frontBlockNum: frontBlockNum,
            loopBlocks: blocks);
        return map;
    }

    private CameraSettingApplier CreateCameraAttachment() {
        if (null == cameraLocatorPrefab) return null;

        // The camera and tank locators always use the BattleEnd lifespan, not the one set through
        // SetLifeSpan.
        GameObject obj = BattleObjectList.Instantiate<GameObject>(cameraLocatorPrefab, BattleObjectLife.BattleEnd);
        CameraSettingApplier locator = obj.GetComponent<CameraSettingApplier>();

        return locator;
    }

    private AssignLocator CreateTankLocator() {
        if (null == tankLocatorPrefab) return null;

        GameObject obj = BattleObjectList.Instantiate<GameObject>(tankLocatorPrefab, BattleObjectLife.BattleEnd);
        AssignLocator locator = obj.GetComponent<AssignLocator>();

        return locator;
    }

    private Animator CreateCameraAnimator(CameraSettingApplier cameraApplier) {
        if (null == cameraApplier) return null;

        return cameraApplier.GetComponent<Animator>();
    }

    /// <summary>
    /// 天球の生成
    /// </summary>
    /// <param name="parent">天球の親にする際のトランスフォーム</param>
    /// <returns>生成した天球の<see cref="GameObject"/></returns>
    private GameObject CreateSkyDome(Transform parent) {
        if (null == skyDomePrefab) return null;

        // 親を作る
        if (null == parent && (null != skyDomeLocatorPrefab)) {
            // A locator parent is made only when no parent was passed and a locator prefab exists.
            // Otherwise the dome goes under the given parent, which may be null.
            var parentObj = BattleObjectList.Instantiate<GameObject>(skyDomeLocatorPrefab, lifespan);
            parent = parentObj.transform;
        }

        return BattleObjectList.Instantiate<GameObject>(skyDomePrefab, parent, lifespan);
    }
}
}
