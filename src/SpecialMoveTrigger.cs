/*
 * Marks the run-up to a special-move platform and decorates that platform with effects. Start
 * caches the platform's x centre and capsule radius, the end point's x and the trigger box's left
 * edge. The public queries use these values to place an x coordinate before, on or past the
 * platform. Start also loads world-specific particle prefabs and spawns an emitter, a light beam
 * and a light base under placeholders on the sibling actionPlatform. OnActivate hides the emitter
 * and forwards OnActivate to the beam and base, OnPerfect adds a star emitter, and OnReset shows
 * the emitter again.
 */
using UnityEngine;

public class SpecialMoveTrigger : Actor {

    public Transform actionPlatform;
    public Transform endPoint;

    private float platformCenter;
    private float platformRadius;
    private float endSpecialMove;

    private float triggerLeft;
    private float triggerRight;

    protected GameObject emitterPrefab;
    protected GameObject lightBeamPrefab;
    protected GameObject lightBasePrefab;
    protected GameObject perfectEmitterPrefab;

    protected Transform emitterPlaceholder;
    protected Transform lightBeamPlaceholder;
    protected Transform lightBasePlaceholder;
    protected Transform perfectEmitterPlaceholder;


    protected GameObject emitterObj;
    protected GameObject lightBeamObj;
    protected GameObject lightBaseObj;

    public float getPlatformCenter() {
        return platformCenter;
    }

    public float getPlatformRadius() {
        return platformRadius;
    }

    public float getEndSpecialMove() {
        return endSpecialMove;
    }

    /// <summary>
    /// Both bounds are inclusive: with centre 10 and radius 2, x of 8 and x of 12 both count as on
    /// the platform.
    /// </summary>
    public bool isOnPlatform(float x) {
        return x >= platformCenter - platformRadius && x <= platformCenter + platformRadius;
    }

    /// <summary>
    /// Strictly past the right edge: with centre 10 and radius 2, x of 12 is still on the platform
    /// and 12.01 is beyond it.
    /// </summary>
    public bool isBeyondPlatform(float x) {
        return x > platformCenter + platformRadius;
    }

    // Returns distance from 0 (left end of level) to 1 (right end of level)
    public float getPlatformRelativeDistance(float x) {

        // By the code, 0 is the trigger box's left edge and 1 is the platform's left edge. With
        // triggerLeft 10 and triggerRight 30, x of 20 gives 0.5; results are not clamped, so x of
        // 35 gives 1.25.
        return (x - triggerLeft) / (triggerRight - triggerLeft);
    }

    // Use this for initialization
    protected void Start() {

        CapsuleCollider platformCollider = actionPlatform.GetComponent<CapsuleCollider>();

        // Centre and radius must be read before triggerRight, which is derived from them as the
        // platform's left edge.
        platformCenter = actionPlatform.transform.position.x;
        platformRadius = platformCollider.radius;
        endSpecialMove = endPoint.position.x;
       
        BoxCollider boxCollider = (BoxCollider)this.collider;
        // World x of the box's left face, with the local offset scaled by this object's x scale:
        // position 5, centre 0, size 4 and scale 2 give 5 + (0 - 2) * 2 = 1.
        triggerLeft = this.transform.position.x + (boxCollider.center.x - boxCollider.size.x * 0.5f) * this.transform.localScale.x;
        triggerRight = platformCenter - platformRadius;

        lightBeamPrefab = (GameObject)Resources.Load("Common/Actors/SpecialMoves/SMLightBeam");
        lightBasePrefab = (GameObject)Resources.Load("Common/Actors/SpecialMoves/SMLightBase");

        if (LevelFSM.currentWorld.name == "Antarctic")
        {
            emitterPrefab = (GameObject)Resources.Load("Worlds/Antarctic/Particles/shine_special art");
        }
        else if (LevelFSM.currentWorld.name == "Jungle")
        {
            emitterPrefab = (GameObject)Resources.Load("Worlds/Jungle/Particles/shine_special");
        }
        else if(LevelFSM.currentWorld.name == "Desert")
        {
            emitterPrefab = (GameObject)Resources.Load("Worlds/Desert/particles/shine_special des");
        }

        if (LevelFSM.currentWorld.name == "Antarctic")
        {
            perfectEmitterPrefab = (GameObject)Resources.Load("Worlds/Antarctic/Particles/star_specialmove art 2");
        }
        else if (LevelFSM.currentWorld.name == "Jungle")
        {
            perfectEmitterPrefab = (GameObject)Resources.Load("Worlds/Jungle/Particles/star_specialmove1");
        }
        else if (LevelFSM.currentWorld.name == "Desert")
        {
            perfectEmitterPrefab = (GameObject)Resources.Load("Worlds/Desert/particles/star_specialmove des 2");
        }

        // Paths start at the parent, so this trigger must sit beside an actionPlatform child that
        // holds all four placeholders.
        emitterPlaceholder = transform.parent.FindChild("actionPlatform/emitterPlaceholder");
        lightBeamPlaceholder = transform.parent.FindChild("actionPlatform/lightBeamPlaceholder");
        lightBasePlaceholder = transform.parent.FindChild("actionPlatform/LightBasePlaceholder");
        perfectEmitterPlaceholder = transform.parent.FindChild("actionPlatform/perfectEmitterPlaceholder");

        // The emitter keeps the prefab's own rotation while the beam and base use no rotation;
        // each instance is parented to its placeholder so it moves with the platform.
        emitterObj = (GameObject)Instantiate(emitterPrefab, emitterPlaceholder.position, emitterPrefab.transform.localRotation);
        emitterObj.transform.parent = emitterPlaceholder;

        Vector3 lbPos = lightBeamPlaceholder.position; lbPos.y += -0.54f;
        lightBeamObj = (GameObject)Instantiate(lightBeamPrefab, lbPos, Quaternion.identity);
        lightBeamObj.transform.parent = lightBeamPlaceholder;

        lightBaseObj = (GameObject)Instantiate(lightBasePrefab, lightBasePlaceholder.position, Quaternion.identity);
        lightBaseObj.transform.parent = lightBasePlaceholder;

        // Registration is paired with the removal in OnDestroy.
        LevelFSM.resetOnRespawnList.Add(this.gameObject);
    }

    public void OnActivate() {

        //disable when collectible picked
        emitterObj.SetActive(false);

        lightBeamObj.SendMessage("OnActivate");
        lightBaseObj.SendMessage("OnActivate");
    }

    public void OnPerfect() {
        // Each call spawns a further emitter under the placeholder, and OnReset does not remove
        // these.
        GameObject perfectEmitter = (GameObject)Instantiate(perfectEmitterPrefab, perfectEmitterPlaceholder.position, perfectEmitterPlaceholder.rotation);
        perfectEmitter.transform.parent = perfectEmitterPlaceholder;
    }

    private void OnReset() {
        emitterObj.SetActive(true);

        //do NOT destroy these instances, or they will NEVER come back

    }

    private void OnDestroy() {
        LevelFSM.resetOnRespawnList.Remove(this.gameObject);
    }

    // Update is called once per frame
    void Update() {

    }
}
