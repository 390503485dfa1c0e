/*
 * Slides an enemy indicator along local x by mapping the world x-distance between player and crowd
 * onto a GUI offset range. When the indicator enters the lowest 40% of that range, looping warning
 * animations start on it and on its parent, and they stop when it leaves.
 */
using UnityEngine;

public class InGameGuiRadar : ForgeGuiElement {

    public float minCrowdDistance;
    public float maxGuiCrowdDistance = 5.0f;
    public float minGuiCrowdDistance = 0.7f;

    private float maxCrowdDistance;
    private float deltaCrowdDistance;
    private float deltaGuiCrowdDistance;
    private float warningGuiCrowdDistance;

    private ForgeAnimation2d anim2d;
    private ForgeAnimation2d parentAnim2d;

    // Use this for initialization
    void Start () {
        // The world range runs from minCrowdDistance up to the crowd's playInitialOffset read at
        // Start.
        maxCrowdDistance = LevelFSM.crowd.playInitialOffset;
        deltaCrowdDistance = maxCrowdDistance - minCrowdDistance;
        deltaGuiCrowdDistance = maxGuiCrowdDistance - minGuiCrowdDistance;
        // The warning starts in the lowest 40% of the span, e.g. 0.7 + (5.0 - 0.7) * 0.4 = 2.42.
        warningGuiCrowdDistance = minGuiCrowdDistance + deltaGuiCrowdDistance * 0.4f;
        anim2d = GetComponent<ForgeAnimation2d>();
        parentAnim2d = transform.parent.GetComponent<ForgeAnimation2d>();
    }
	
	// Update is called once per frame
	void Update () {
        float playerPos = LevelFSM.player.transform.position.x;
        float enemyPos = LevelFSM.crowd.transform.position.x;

        // Positive when the crowd is behind the player on x; the distance is clamped into the
        // world range before mapping.
        float crowdDistance = playerPos - enemyPos;

        if (crowdDistance <= minCrowdDistance)
        {
            crowdDistance = minCrowdDistance;
        }

        if (crowdDistance >= maxCrowdDistance)
        {
            crowdDistance = maxCrowdDistance;
        }

        // Example: with a world range of 0 to 10 and a distance of 5, delta is 0.5, guiDistance is
        // 0.7 + 0.5 * 4.3 = 2.85 and local x becomes -2.85.
        float delta = (crowdDistance - minCrowdDistance) / deltaCrowdDistance;

        float guiDistance = minGuiCrowdDistance + (delta * deltaGuiCrowdDistance);

        Vector3 position = transform.localPosition;
        position.x = -guiDistance;
        transform.localPosition = position;

        // The IsPlaying checks start the loop once on entering the zone and stop it once on
        // leaving, rather than restarting it every frame.
        if (guiDistance <= warningGuiCrowdDistance && !anim2d.IsPlaying())
        {
            anim2d.PlayAnimation("enemy_indicator_skull", true);
            parentAnim2d.PlayAnimation("enemy_indicator_penguins", true);
        }
        else if (anim2d.IsPlaying() && guiDistance > warningGuiCrowdDistance)
        {
            anim2d.StopAnimation();
            parentAnim2d.StopAnimation();
        }
	}

    void OnPause()
    {
        if (anim2d.IsPlaying())
        {
            anim2d.IsPaused = true;
        }

        if (parentAnim2d.IsPlaying())
        {
            parentAnim2d.IsPaused = true;
        }
    }

    void OnResume()
    {
        if (anim2d.IsPlaying())
        {
            anim2d.IsPaused = false;
        }

        if (parentAnim2d.IsPlaying())
        {
            parentAnim2d.IsPaused = false;
        }
    }
}
