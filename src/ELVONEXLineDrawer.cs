/*
 * Draws a movement path as a chain of tile-sized sprite segments. SetPath takes an ArrayList of
 * PathVertex and picks a segment prefab for each vertex from the grid directions toward its
 * previous and next vertex. It also adds corner connectors around diagonal steps, and it passes
 * every object through AddSegment. AddSegment swaps in wrong-path sprites, tints the object and
 * builds swamp morph copies, then records it in four index-aligned lists. LateUpdate walks those
 * lists every frame to apply NotifyBlinking's alpha pulse and to snap each segment onto its tile
 * sprite's position and sorting order. SetDeclarationMode and Player are read only in AddSegment,
 * so they affect only segments added after they are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ELVONEXLineDrawer : MonoBehaviour {
    /// <summary>
    /// Corner pieces for a step along the lower-left to upper-right diagonal. They are indexed x +
    /// y*2 over the 2x2 block around the step: 0 top-left, 1 top-right, 2 bottom-left, 3
    /// bottom-right, so at least four entries are needed.
    /// </summary>
    public GameObject[] LeftRightSegmentConnectorPrefabs;
    /// <summary>
    /// Same layout as LeftRightSegmentConnectorPrefabs, used for steps along the upper-left to
    /// lower-right diagonal.
    /// </summary>
    public GameObject[] RightLeftSegmentConnectorPrefabs;
    /// <summary>
    /// AddSegment searches these for a sprite named "wrong" followed by the segment sprite's
    /// current name.
    /// </summary>
    public Sprite[] SegmentSprites;

    // Members.
    public ELVONEX_PLAYER Player = ELVONEX_PLAYER.NONE;
    /// <summary>
    /// Looked up by name in GetSquadPathSegmentPrefab. A name has three characters: the direction
    /// toward the previous vertex, 4, and the direction toward the next vertex, with '-' at the
    /// path ends. The reversed name also matches, so one prefab serves both travel directions.
    /// </summary>
    public GameObject[] SegmentPrefabs = new GameObject[0];
    private bool DoBlinking = false;
    private int TickDoBlinking = 0;
    private Vector3[] PossibleDirections = new Vector3[9];
    private List<GameObject> Segments = new List<GameObject>();
    private List<SpriteRenderer> SegmentSpriteRenderers = new List<SpriteRenderer>();
    private List<Color> SegmentColors = new List<Color>();
    private List<ELVONEXTileController> SegmentsTiles = new List<ELVONEXTileController>();
    private bool DeclarationMode = false;

    /// <summary>
    /// One point of the path in world space. Correct false marks the path as wrong from the segment
    /// placed at the vertex before this one onwards.
    /// </summary>
    public class PathVertex {
        public Vector3 Position;
        public bool Correct = true;
    }

	void Awake () {
        // Row-major 3x3 grid of neighbour offsets, top row first, so index = (1 - dy) * 3 + (dx +
        // 1); for example (1,0) is 5 and (0,-1) is 7. Index 4 is the zero offset and stands for
        // the vertex itself.
        PossibleDirections = new Vector3[] { new Vector3(-1,1,0),
                                             new Vector3( 0,1,0),
                                             new Vector3( 1,1,0),

                                             new Vector3(-1,0,0),
                                             new Vector3( 0,0,0),
                                             new Vector3( 1,0,0),

                                             new Vector3(-1,-1,0),
                                             new Vector3( 0,-1,0),
                                             new Vector3( 1,-1,0) };
	}
    void Start() {

	}

    public void LateUpdate() {

        if (DoBlinking) {
            // NotifyBlinking sets the counter to 2, so blinking lasts two LateUpdates unless it is
            // renewed each frame. On the frame it runs out, the pass below still runs once to
            // restore each segment's own colour.
            if (TickDoBlinking >= 0) {
                TickDoBlinking--;
                if (TickDoBlinking <= 0) {
                    DoBlinking = false;
                }
            }

            Color col = Color.white;
            // blinkingVal swings between 0 and 1 with the config's PathBlinking value as its
            // phase, so the target alpha blinkingVal*0.5+0.25 stays within 0.25 to 0.75.
            float blinkingVal = 0.5f + 0.5f * Mathf.Sin(ELVONEXMainConfig.Get().PathBlinking * 2f * Mathf.PI);
            float alpha = -1;
            for (int i = SegmentSpriteRenderers.Count - 1; i >= 0; i--) {
                SpriteRenderer spriteRenderer = SegmentSpriteRenderers[i];
                if (spriteRenderer) {
                    // Alpha is computed once, from the last renderer, and set on every segment over
                    // its own colour; when blinking ends each segment gets its colour back, so
                    // per-segment tints such as the wrong-path transparency stay.
                    if (alpha == -1) {
                        col = spriteRenderer.color;
                        if (DoBlinking) {
                            // The lerp factor is deltaTime*80 clamped to [1/60, 1]. At 60 fps it
                            // is about 1.33, clamped to 1, so alpha jumps straight to the target;
                            // only frames shorter than 0.0125 s ease toward it.
                            alpha = Mathf.Lerp(col.a, blinkingVal * 0.5f + 0.25f, Mathf.Clamp(Time.deltaTime * 80, 0.016666668f, 1));
                        } else {
                            // Any value other than -1 stops the recompute. It is not applied,
                            // because when blinking ends each segment gets its stored colour
                            // unchanged.
                            alpha = 1;
                        }
                    }
                    Color segmentCol = SegmentColors[i];
                    if (DoBlinking) {
                        segmentCol.a = alpha;
                    }
                    spriteRenderer.color = segmentCol;
                }
            }
        }

        // Sort the path rendering with the world.
        for (int i = SegmentSpriteRenderers.Count - 1; i >= 0; i--) {
            SpriteRenderer spriteRenderer = SegmentSpriteRenderers[i];
            if (spriteRenderer) {
                // Runs every frame, not only once in SetPath, so segments follow tile sprites that
                // move or change order; +10 keeps each segment drawn above its tile. Renderers
                // hidden by the swamp morph step are still moved, and their morph copies follow as
                // children.
                ELVONEXTileController tileCont = ELVONEXWorldController.Get().GetTileControllerAt(spriteRenderer.transform.position);
                if (tileCont && tileCont.TileSpriteRender) {
                    spriteRenderer.transform.position = tileCont.TileSpriteRender.transform.position;
                    spriteRenderer.sortingOrder = tileCont.TileSpriteRender.sortingOrder + 10;
                }
            }
        }
    }

    /// <summary>
    /// Read only by AddSegment, so the mode must be set before SetPath for a path to use it.
    /// </summary>
    public void SetDeclarationMode(bool mode) {
        DeclarationMode = mode;
    }

    // Function for setting the line path drawer.
    public void SetPath(ArrayList path) {
        // Clear previous segments.
        for (int i = 0; i < Segments.Count; i++) {
            // DestroyImmediate also removes the swamp morph copies parented under each segment.
            if (Segments[i] != null) {
                DestroyImmediate(Segments[i]);
            }
        }
        Segments.Clear();
        SegmentSpriteRenderers.Clear();
        SegmentColors.Clear();
        SegmentsTiles.Clear();

        // Once set it stays true for the rest of the loop, so every segment and connector from the
        // first incorrect vertex onward is drawn as wrong.
        bool wrong = false;

        // Set the new path segments.
        if (path.Count > 1) {
            // A path of zero or one vertex draws nothing. At the ends, the previous or next vertex
            // falls back to the vertex itself, which GetSquadPathSegmentPrefab turns into '-' in
            // the prefab name.
            for (int i = 0; i < path.Count; i++) {
                // Get prev, current and next.
                PathVertex currVert = (PathVertex)path[i];
                PathVertex prevVert;
                if (i > 0) {
                    prevVert = (PathVertex)path[i - 1];
                } else {
                    prevVert = currVert;
                }
                PathVertex nextVert;
                if (i < path.Count - 1) {
                    nextVert = (PathVertex)path[i + 1];
                } else {
                    nextVert = currVert;
                }

                // Get the correct segment prefab according to the current, previous
                // and next vectors.
                GameObject prefab = GetSquadPathSegmentPrefab(prevVert.Position,
                                                              currVert.Position,
                                                              nextVert.Position);
                // Instantiate the segment.
                if (prefab) {
                    // For prev (0,0), curr (1,0) and next (1,1) the directions are 3 and 1, so the
                    // prefab named "341" or "143" is placed at curr.
                    GameObject segment = Instantiate(prefab);
                    segment.transform.position = currVert.Position;
                    segment.transform.parent = this.gameObject.transform;
                    if (!nextVert.Correct) {
                        wrong = true;
                    }
                    AddSegment(segment, wrong);
                } else {
                    // A missing prefab is only logged; the diagonal connectors below are still
                    // added for this step.
                    Debug.LogError("GetSquadPathSegmentPrefab returned null!" + prevVert.Position + " v1 " +
                                    currVert.Position + " v2 " + nextVert.Position);
                }

                // Deal with diagonal connector problem.
                bool topRigth = false;
                bool bottomRight = false;
                // A step is diagonal when both x and y change by more than 0.9. topRigth covers a
                // next vertex up-right or down-left of curr (the "/" diagonal); bottomRight covers
                // down-right or up-left.
                if (currVert.Position.x - nextVert.Position.x < -0.9f) {
                    if (currVert.Position.y - nextVert.Position.y < -0.9f) {
                        topRigth = true;
                    } else if (currVert.Position.y - nextVert.Position.y > 0.9f) {
                        bottomRight = true;
                    }
                } else if (currVert.Position.x - nextVert.Position.x > 0.9f) {
                    if (currVert.Position.y - nextVert.Position.y > 0.9f) {
                        topRigth = true;
                    } else if (currVert.Position.y - nextVert.Position.y < -0.9f) {
                        bottomRight = true;
                    }
                }
                if (topRigth) {
                    // Add the corners connector.
                    Vector3 centerPos = (currVert.Position + nextVert.Position) * 0.5f - new Vector3(0.5f, -0.5f, 0.5f);
                    for (int x = 0; x <= 1; x++) {
                        for (int y = 0; y <= 1; y++) {
                            Vector3 tilePos = centerPos + new Vector3(x, -y, 0);
                            ELVONEXTileController tileCont = ELVONEXWorldController.Get().GetTileControllerAt(tilePos);
                            // Water tiles get no connector piece, so a corner may have fewer than
                            // four.
                            if (!tileCont.IsWater) {
                                GameObject connectorPrefab = LeftRightSegmentConnectorPrefabs[x + y * 2];
                                GameObject connectorGO = Instantiate(connectorPrefab);
                                connectorGO.transform.position = tilePos;
                                connectorGO.transform.parent = this.gameObject.transform;
                                AddSegment(connectorGO, wrong);
                            }
                        }
                    }
                }
                if (bottomRight) {
                    // Add the corners connector.
                    Vector3 centerPos = (currVert.Position + nextVert.Position) * 0.5f - new Vector3(0.5f, -0.5f, 0.5f);
                    for (int x = 0; x <= 1; x++) {
                        for (int y = 0; y <= 1; y++) {
                            Vector3 tilePos = centerPos + new Vector3(x, -y, 0);
                            ELVONEXTileController tileCont = ELVONEXWorldController.Get().GetTileControllerAt(tilePos);
                            if (!tileCont.IsWater) {
                                GameObject connectorPrefab = RightLeftSegmentConnectorPrefabs[x + y * 2];
                                GameObject connectorGO = Instantiate(connectorPrefab);
                                connectorGO.transform.position = tilePos;
                                connectorGO.transform.parent = this.gameObject.transform;
                                AddSegment(connectorGO, wrong);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Prepares one placed segment or connector and registers it. The steps run in order:
    /// wrong-sprite swap, declaration highlight for correct segments, then wrong-path alpha. The
    /// colour they leave is the one stored for LateUpdate.
    /// </summary>
    private void AddSegment(GameObject segment, bool wrong) {
        SpriteRenderer spriteRenderer = segment.GetComponent<SpriteRenderer>();
        if (Player == ELVONEX_PLAYER.NONE && spriteRenderer) {
            // With no player, the sprite is swapped for its "wrong"-prefixed variant when
            // SegmentSprites has one. The loop does not stop at a match, so the last matching
            // entry wins; with no match the sprite is kept.
            string wrongName = "wrong" + spriteRenderer.sprite.name;
            int len = SegmentSprites.Length;
            for (int i = 0; i < len; i++) {
                if (SegmentSprites[i].name == wrongName) {
                    spriteRenderer.sprite = SegmentSprites[i];
                }
            }
        }
        if (DeclarationMode && spriteRenderer && !wrong) {
            spriteRenderer.sortingLayerName = "Over";
            // Declaration mode puts correct segments on the "Over" sorting layer and sets each
            // colour channel to 1.5.
            spriteRenderer.color = new Color(1.5f, 1.5f, 1.5f, 1.0f);
        }
        if (wrong && spriteRenderer) {
            // Only alpha changes here; it is set to WrongPathTransparency from the config, keeping
            // the existing tint.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, ELVONEXMainConfig.Get().InputSettings.WrongPathTransparency);
        }
        #region Morph sprites of swamp tiles.
        ELVONEXTileController tileCont = ELVONEXWorldController.Get().GetTileControllerAt(segment.transform.position);
        // On swamp tiles the segment is drawn by copies matched to the tile's layered sprites
        // instead of by its own renderer.
        if (tileCont && tileCont.IsSwamp && tileCont.TileSpriteObject) {
            SpriteRenderer[] childrenRenderers = tileCont.TileSpriteObject.GetComponentsInChildren<SpriteRenderer>();
            List<SpriteRenderer> morphers = null;
            if (childrenRenderers != null) {
                for (int i = 0; i < childrenRenderers.Length; i++) {
                    SpriteRenderer currentRenderer = childrenRenderers[i];
                    // Only direct children of the tile sprite object whose name contains
                    // "SwampLayer" are taken.
                    if (currentRenderer && currentRenderer.transform.parent == tileCont.TileSpriteObject.transform &&
                        currentRenderer.gameObject != tileCont.TileSpriteObject && currentRenderer.name.Contains("SwampLayer")) {
                        if (morphers == null) {
                            morphers = new List<SpriteRenderer>();
                        }
                        morphers.Add(currentRenderer);
                    }
                }
            }
            if (morphers != null && morphers.Count > 0) {
                // The tile's own renderer goes first, so the list is the tile renderer followed by
                // the layers in child order.
                morphers.Insert(0, tileCont.TileSpriteRender);
                int len = morphers.Count;
                List<GameObject> morpherGOs = null;
                int i = 0;
                // j walks backwards while i counts up, so the fraction (i+1)/len is 1/len for the
                // last layer and 1 for the tile renderer. With two layers len is 3, and the
                // fractions are 1/3 for the second layer, 2/3 for the first and 1 for the tile.
                for (int j = len-1; j >= 0; j--) {
                    SpriteRenderer morpher = morphers[j];
                    // Copies are collected here and parented only after the loop. Parenting inside
                    // the loop would make later Instantiate calls also clone the copies already
                    // attached.
                    GameObject morpherGO = Instantiate(segment.gameObject);
                    if (morpherGO) {
                        if (morpherGOs == null) {
                            morpherGOs = new List<GameObject>();
                        }
                        morpherGOs.Add(morpherGO);
                        SpriteRenderer morpherRenderer = morpherGO.GetComponent<SpriteRenderer>();
                        if (morpherRenderer) {
                            bool isParent = morpher == tileCont.TileSpriteRender;
                            ELVONEXWorldController.Get().UpdateMorphSprite(morpherRenderer, spriteRenderer.sprite, (float)(i + 1) / (float)len, false, (isParent ? 0.0f : -0.5f));
                            // Each copy sorts one above the renderer it matches. Layer copies are
                            // also passed -0.5 and moved down 0.5 in y.
                            morpherRenderer.sortingOrder = morpher.sortingOrder + 1;
                            if (!isParent) {
                                morpherRenderer.transform.position -= new Vector3(0.0f, 0.5f, 0.0f);
                            }
                        }
                    }
                    i++;
                }
                if (morpherGOs != null) {
                    for (int k = 0; k < morpherGOs.Count; k++) {
                        morpherGOs[k].transform.parent = spriteRenderer.transform;
                    }
                }
                // The original renderer is hidden but stays in the lists, so LateUpdate still
                // moves it and the copies follow as its children.
                spriteRenderer.enabled = false;
            }
        }
        #endregion
        Segments.Add(segment);
        // The four lists stay index-aligned: one entry per segment, and entries may be null.
        SegmentSpriteRenderers.Add(segment.GetComponent<SpriteRenderer>());
        SegmentColors.Add(spriteRenderer ? spriteRenderer.color : Color.white);
        SegmentsTiles.Add(tileCont);
    }

    /// <summary>
    /// Turns three path positions into direction indices, ignoring z. v1 and v3, each taken
    /// relative to v2, are matched to the neighbour offset with the largest dot product; a position
    /// equal to v2 gives -1. The middle index is always 4.
    /// </summary>
    public GameObject GetSquadPathSegmentPrefab(Vector3 v1, Vector3 v2, Vector3 v3) {
        // v1 -> v2
        int ind1;
        if (v1 == v2) {
            ind1 = -1;
        } else {
            int dir1 = -1;
            float dot1 = -1;
            Vector3 d1 = v1 - v2;
            d1.z = 0;
            Vector3 dd1 = d1.normalized;
            for (int i = 0; i < PossibleDirections.Length; i++) {
                if (i == 4) {
                    continue;
                }
                // Only the direction counts: a step of (2,0) normalises to (1,0) and also gives
                // index 5.
                float toDot = Vector3.Dot(PossibleDirections[i].normalized, dd1);
                if (toDot >= dot1) {
                    dot1 = toDot;
                    dir1 = i;
                }
            }
            ind1 = dir1;
        }

        // v2 -> v3
        // no need to check v2->v2
        int ind3;
        if (v3 == v2) {
            ind3 = -1;
        } else {
            int dir2 = -1;
            float dot2 = -1;
            Vector3 d2 = v3 - v2;
            d2.z = 0;
            Vector3 dd2 = d2.normalized;
            for (int i = 0; i < PossibleDirections.Length; i++) {
                if (i == 4) {
                    continue;
                }
                float toDot = Vector3.Dot(PossibleDirections[i].normalized, dd2);
                if (toDot >= dot2) {
                    dot2 = toDot;
                    dir2 = i;
                }
            }
            ind3 = dir2;
        }

        return GetSquadPathSegmentPrefab(ind1, 4, ind3);
    }
    /// <summary>
    /// Builds the lookup name from three indices, writing '-' for negatives: (3,4,1) gives "341"
    /// and (-1,4,5) gives "-45". It returns the first non-null prefab whose name equals that name
    /// or its reverse, else null.
    /// </summary>
    public GameObject GetSquadPathSegmentPrefab(int ind1, int ind2, int ind3) {
        // Construct prefab name.
        string prefName = string.Empty;
        if (ind1 >= 0) {
            prefName += ind1;
        } else {
            prefName += '-';
        }
        if (ind2 >= 0) {
            prefName += ind2;
        } else {
            prefName += '-';
        }
        if (ind3 >= 0) {
            prefName += ind3;
        } else {
            prefName += '-';
        }
        char[] charArray = prefName.ToCharArray();
        System.Array.Reverse(charArray);
        string revPrefName = new string(charArray);

        // Get prefab.
        int len = SegmentPrefabs.Length;
        for (int i = 0; i < len; i++) {
            if (SegmentPrefabs[i]) {
                if (SegmentPrefabs[i].name == prefName || SegmentPrefabs[i].name == revPrefName) {
                    return SegmentPrefabs[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Repeated calls only reset the countdown to 2; they never extend it past two LateUpdates.
    /// </summary>
    public void NotifyBlinking() {
        DoBlinking = true;
        TickDoBlinking = 2;
    }
}
