/*
 * Draws dashed tracks between level markers on a world-map GUI, both in play and in the editor.
 * GenerateTracks, run from Start, finds or creates a Tracks child and clears it. It then maps each
 * level's name to the world position of that level's first-child marker. A second pass links each
 * LevelSelector marker to its next level and its bonus level by those names. For each link,
 * GenerateTrack lays a row of bar sprites along the line, barGap apart.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class WorldMap : ForgeGuiElement
{
    public string world;
    /// <summary>
    /// Space left between neighbouring bars, in trackRoot's local units.
    /// </summary>
    public float barGap;

    private void Update()
    {
    }

    public WorldMap()
    {
    }

    public override void Start()
    {
        base.Start();

        GenerateTracks();
    }

    public void GenerateTracks()
    {
        Transform tracksParent = transform.FindChild("Tracks");
        if (tracksParent == null)
        {
            // A missing container is built from Resources, set slightly back on local z and named
            // Tracks so later runs find it.
            GameObject tracksPrefab = (GameObject)UnityEngine.Resources.Load("Common/Gui/Aloha/WorldMap/Tracks");
            GameObject tracksClon = (GameObject)GameObject.Instantiate(tracksPrefab);
            tracksParent = tracksClon.transform;

            tracksParent.transform.parent = this.transform;
            tracksParent.localPosition = new Vector3(0.0f, 0.0f, 0.05f);
            tracksParent.localRotation = Quaternion.identity;
            tracksParent.name = "Tracks";
        }

        // Old track objects are cleared before drawing, so tracks do not stack up across rebuilds.
        // Edit mode allows no Destroy, so there they go at once, from the last child back.
        for (int i = tracksParent.childCount - 1; i >= 0; --i)
        {
            if (Application.isPlaying)
                Destroy(tracksParent.GetChild(i).gameObject);
            else
                DestroyImmediate(tracksParent.GetChild(i).gameObject);
        }

        Dictionary<string, Vector3> positions = new Dictionary<string, Vector3>();
        // Only each level's first child is checked as its marker. Children with neither selector
        // are skipped, and two markers with the same level name make Add throw.
        foreach (Transform level in transform)
        {
            if (level.childCount > 0)
            {
                Transform marker = level.GetChild(0);

                LevelSelector levelSelector = marker.GetComponent<LevelSelector>();
                BonusLevelSelector bonusLevelSelector = marker.GetComponent<BonusLevelSelector>();

                if (levelSelector != null)
                {
                    positions.Add(levelSelector.GetLevelState().name, marker.position);
                }
                else if (bonusLevelSelector != null)
                {
                    positions.Add(bonusLevelSelector.GetLevelState().name, marker.position);
                }
            }
        }

        GameObject trackPrefab = (GameObject)UnityEngine.Resources.Load("Common/Gui/Aloha/WorldMap/Track");
        GameObject barPrefab = (GameObject)UnityEngine.Resources.Load("Common/Gui/Aloha/WorldMap/TrackBar");

        // Positions are all collected first, so a link may point to a level that appears later in
        // the child order.
        foreach (Transform level in transform)
        {
            if (level.childCount > 0)
            {
                Transform marker = level.GetChild(0);

                LevelSelector levelSelector = marker.GetComponent<LevelSelector>();

                if (levelSelector != null)
                {
                    // A null or empty name skips that link; a name missing from positions makes
                    // the indexer throw KeyNotFoundException.
                    if (levelSelector.nextLevel != null && levelSelector.nextLevel != System.String.Empty)
                    {
                        string trackName = string.Format("{0}__{1}", levelSelector.GetLevelState().name, levelSelector.nextLevel);
                        GenerateTrack(trackPrefab, trackName, tracksParent, marker.transform.position, positions[levelSelector.nextLevel], barPrefab, barGap);
                    }
                    if (levelSelector.bonus != null && levelSelector.bonus != System.String.Empty)
                    {
                        string trackName = string.Format("{0}__{1}", levelSelector.GetLevelState().name, levelSelector.bonus);
                        GenerateTrack(trackPrefab, trackName, tracksParent, marker.transform.position, positions[levelSelector.bonus], barPrefab, barGap);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates one track centred between the two points and rotated so its local x runs from start
    /// to end, then lays the bars along that axis.
    /// </summary>
    private void GenerateTrack(GameObject trackPrefab, string name, Transform trackRoot, Vector3 start, Vector3 end, GameObject barPrefab, float barGap)
    {
        GameObject clon = (GameObject)GameObject.Instantiate(trackPrefab);
        Transform track = clon.transform;

        track.transform.parent = trackRoot;
        track.name = name;

        ForgeSprite sprite = barPrefab.GetComponent<ForgeSprite>();
        // Both ends are converted into trackRoot space, because the track is placed by local
        // position and rotation under it.
        start = trackRoot.InverseTransformPoint(start);
        end = trackRoot.InverseTransformPoint(end);
        // Bar length is the sprite's width times its uniform scale, read from the prefab.
        float barSize = sprite.size.x * sprite.GetUniformScale();
        float halfBarSize = barSize * 0.5f;
        float distance = Vector3.Distance(start, end);
        float halfDistance = distance * 0.5f;
        // Fits n bars and n - 1 gaps within the distance. Example: distance 10, bar 1 and gap 0.5
        // give floor(10.5 / 1.5) = 7 bars, using 7 + 3 = 10 units.
        int count = Mathf.FloorToInt((distance + barGap) / (barSize + barGap));

        Vector3 currentPosition = Vector3.zero;
        // The track origin is the midpoint, so the first bar's centre sits half a bar in from the
        // start end; any leftover length ends up at the far end.
        currentPosition.x += halfBarSize - halfDistance;

        Vector3 position = Vector3.Lerp(start, end, 0.5f);
        // z is zeroed so the track lies in trackRoot's plane, whatever depth the markers have.
        position.z = 0.0f;
        Vector3 direction = end - start;
        // Turns the track's local x axis onto the start-to-end direction, so bars placed along x
        // follow the line.
        Quaternion rotation = Quaternion.FromToRotation(Vector3.right, direction);

        track.localRotation = rotation;
        track.localPosition = position;

        for (int i = 0; i < count; ++i)
        {
            GameObject bar = (GameObject)GameObject.Instantiate(barPrefab);
            bar.transform.parent = track;
            bar.transform.localPosition = currentPosition;
            bar.transform.localRotation = Quaternion.identity;

            // Each step moves one bar length plus one gap along the track.
            currentPosition.x += barSize + barGap;
        }
    }
}
