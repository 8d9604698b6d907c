/*
 * Runs a whiteboard mini-game in which the player picks up a marker or eraser by touch and drags
 * it over a board. Each touch frame stamps brush quads into a 512x512 render texture that replaces
 * the board's texture. Start builds that texture from the board's original texture plus one
 * instructions-camera render, and keeps a CPU-side copy as a checkpoint. LateUpdate handles
 * dragging, painting and audio, and refreshes the checkpoint once the touch ends. SetDraggedObject
 * and UnsetDraggedObject switch the brush state that painting reads, and PreparePaint, Paint and
 * TerminatePaint must run in that order. Session time and stroke lengths build up locally and are
 * added to cloud-saved totals when the player leaves.
 */
using UnityEngine;
using System.Collections;

public class PaintManager : Game
{
    /// <summary>
    /// Brush sizes are in board texture coordinates, 0 to 1 across the board, because stamps are
    /// drawn under an orthographic 0..1 projection.
    /// </summary>
    public float eraserBrushSize = 0.2f;
    public float eraserHoverDistance = 0.1f;
    public float markerBrushSize = 0.025f;
    public Collider boardCollider;
    public Transform boardPlaneTransform;
    public Transform boardBottomLeftPoint;
    public Transform boardTopRightPoint;
    public Collider eraserCollider;
    public Texture2D eraserBrushTexture;
    public Texture2D markerBrushTexture;
    public Camera whiteboardInstructionsCamera;
    public SpriteText whiteboardInstructionsTitle;
    public SpriteText whiteboardInstructionsShadow;
    public SpriteText whiteboardInstructionsPartA;
    public SpriteText whiteboardInstructionsPartB;
    public UIButton3D whiteboardReturnButton;
    public TopLeftPanel topLeftPanel;
    public TopRightPanel topRightPanel;
    public AudioClip markerAudioClip;
    public AudioClip eraserAudioClip;
    public BookMenu bookMenu;
    /// <summary>
    /// Half the current brush width in texture coordinates. SetDraggedObject sets it, and Paint
    /// uses it as the quad's half extent.
    /// </summary>
    private float brushHalfSize;
    /// <summary>
    /// Spacing between interpolated stamps, which works out to half of brushHalfSize since
    /// sqrt(h*h*0.25) = h/2. For the 0.025 marker that is 0.0125 / 2 = 0.00625.
    /// </summary>
    private float brushInterpolationMagnitude;
    private RenderTexture boardRenderTexture;
    private Material drawMaterial;
    /// <summary>
    /// True while a stroke continues, so the next frame interpolates from lastDrawCoord instead of
    /// stamping a single point.
    /// </summary>
    private bool isDrawing;
    private Vector2 lastDrawCoord;
    /// <summary>
    /// Allows one paint per pointer movement. LateUpdate clears it after painting and sets it again
    /// only when Input.mousePosition changes.
    /// </summary>
    private bool canDraw = true;
    private Vector2 previousMousePosition = Vector2.zero;
    /// <summary>
    /// Set when the board is painted and cleared once savedRenderTexutre has been refreshed.
    /// </summary>
    private bool hasUnsavedChanges;
    private Plane boardPlane;
    private Transform draggedObject;
    private Vector3 draggedObjectExtents;
    /// <summary>
    /// Board corners in the board's local space, pulled inward by the held object's scaled extents
    /// so the clamped object stays within the board.
    /// </summary>
    private Vector3 adjustedBoardBottomLeftPoint;
    private Vector3 adjustedBoardTopRightPoint;
    private Vector3 draggedObjectInitialPosition;
    private Quaternion draggedObjectInitialRotation;
    private float gameTime;
    private float drawnLength;
    private float erasedLength;
    private RenderTexture previousRenderTexture;
    /// <summary>
    /// CPU copy of the board used as a checkpoint, which DidInvalidateRenderTextures blits back.
    /// </summary>
    private Texture2D savedRenderTexutre;
    private Camera mainCamera;
    
    // ----------------------------------------------
    // GAME INFO
    // ----------------------------------------------
    
    public override string title
    {
        get
        {
            return Localization.Localize("WHITEBOARD_TITLE");
        }
    }
    
    public override string description
    {
        get
        {
            return Localization.Localize("WHITEBOARD_DESCRIPTION");
        }
    }
    
    public override int illustrationIndex
    {
        get
        {
            return 1;
        }
    }
    
    public override string statATitle
    {
        get
        {
            return Localization.Localize("WHITEBOARD_STAT_A");
        }
    }
    
    public override string statBTitle
    {
        get
        {
            return Localization.Localize("WHITEBOARD_STAT_B");
        }
    }
    
    public override string statCTitle
    {
        get
        {
            return Localization.Localize("WHITEBOARD_STAT_C");
        }
    }
    
    public override string statAValue
    {
        get
        {
            float seconds = JCloudData.GetFloat("Whiteboard_Time");
            // Stored total seconds are split into minutes and leftover seconds, e.g. 125.7 becomes
            // 2 and 5, shown as "02:05".
            int minutes = Mathf.FloorToInt(seconds / 60f);
            int modulSeconds = Mathf.FloorToInt(seconds - minutes * 60);
            return minutes.ToString("D2") + ":" + modulSeconds.ToString("D2");
        }
    }
    
    public override string statBValue
    {
        get
        {
            // The custom format prints the total without decimals, e.g. 12.6 shows as "13 cm".
            return JCloudData.GetFloat("Whiteboard_Drawn").ToString("########0") + " cm";
        }
    }
    
    public override string statCValue
    {
        get
        {
            return JCloudData.GetFloat("Whiteboard_Erased").ToString("########0") + " cm";
        }
    }
    
    // ----------------------------------------------
    // UNTIY METHODS
    // ----------------------------------------------
    
    private IEnumerator Start()
    {
        mainCamera = Camera.main;
        
        // Instruction views init
        whiteboardInstructionsTitle.Text = Localization.Localize("WHITEBOARD_TITLE");
        whiteboardInstructionsShadow.Text = Localization.Localize("WHITEBOARD_TITLE");
        whiteboardInstructionsPartA.Text = Localization.Localize("WHITEBOARD_PART_A");
        whiteboardInstructionsPartB.Text = Localization.Localize("WHITEBOARD_PART_B");
        whiteboardReturnButton.Text = Localization.Localize("BUTTON_RETURN");
        
        // Generic Material
        drawMaterial = new Material("Shader \"Hidden/Unlit Texture Blit\" {Properties {\t_Color (\"Main Color\", Color) = (1,1,1,1)\t_MainTex (\"Base (RGB)\", 2D) = \"white\" {}}SubShader {\tColormask RGB\tZTest Always Cull Off ZWrite Off Fog { Mode Off }\tPass {\t\tLighting Off\t\tBlend SrcAlpha OneMinusSrcAlpha\t\tSetTexture [_MainTex] {\t\t\tconstantColor [_Color]\t\t\tcombine constant, texture\t\t}\t}}}");
        
        // The painting surface has no depth buffer. The 512 size must match the ReadPixels
        // rectangles and savedRenderTexutre.
        boardRenderTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
        boardRenderTexture.wrapMode = TextureWrapMode.Clamp;
        boardRenderTexture.filterMode = FilterMode.Trilinear;
        boardRenderTexture.anisoLevel = 3;
        // Mipmaps with trilinear and anisotropic filtering smooth the board's look at a distance
        // or an angle.
        boardRenderTexture.useMipMap = true;
        
        Material specBlitMaterial = new Material("Shader \"Hidden/Unlit Spec Blit\" {Properties {\t_Color (\"Main Color\", Color) = (1,1,1,1)\t_MainTex (\"Base (RGB)\", 2D) = \"white\" {}}SubShader {\tZTest Always Cull Off ZWrite Off Fog { Mode Off }\tPass {\t\tLighting Off\t\tSetTexture [_MainTex] {\t\t\tconstantColor [_Color]\t\t\tcombine constant, texture\t\t}\t}}}");
        // Copies the board's original texture in as the starting image. This shader has no blend
        // state or color mask, unlike drawMaterial, so it overwrites rather than blends.
        Graphics.Blit(boardCollider.renderer.sharedMaterial.mainTexture, boardRenderTexture, specBlitMaterial);
        
        // Wait for Mip Map Generation
        yield return null;
        // The instructions camera renders once into the board texture, putting its view on top of
        // the starting image. Its target is then cleared.
        whiteboardInstructionsCamera.targetTexture = boardRenderTexture;
        whiteboardInstructionsCamera.Render(); // Render and Copy to boardRenderTexture
        whiteboardInstructionsCamera.targetTexture = null;
        // renderer.material gives this renderer its own material instance, so the shared material
        // keeps its original texture.
        boardCollider.renderer.material.mainTexture = boardRenderTexture;
        
        // Init draw object plane
        boardPlane = new Plane(this.boardPlaneTransform.forward, this.boardPlaneTransform.position);
        
        // Clean up
        GameObject.Destroy(specBlitMaterial);
        
        // Store render texture
        savedRenderTexutre = new Texture2D(512, 512, TextureFormat.ARGB32, false);
        // ReadPixels reads from RenderTexture.active, so the board texture is made active for the
        // copy and the previous target is restored afterwards.
        previousRenderTexture = RenderTexture.active;
        RenderTexture.active = boardRenderTexture;
        savedRenderTexutre.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);
        savedRenderTexutre.Apply();
        RenderTexture.active = previousRenderTexture;
    }
    
    /// <summary>
    /// Each frame advances session time and moves the held tool to the pointer on the board plane.
    /// It then handles the first touch: painting when it hits the board, and picking or returning a
    /// tool when a new touch hits layer 8. When no touch remains, it ends the stroke and saves a
    /// checkpoint.
    /// </summary>
    private void LateUpdate()
    {
        // Game running?
        if (gameIsActive == false || Time.timeScale == 0f)
        {
            return;
        }
        
        // Update game time
        gameTime += Time.deltaTime;
        
        // Mouse movement?
        if (Input.mousePosition.x != previousMousePosition.x || Input.mousePosition.y != previousMousePosition.y)
        {
            // Re-arms painting only when the pointer moved, so a stationary touch does not restamp
            // every frame.
            canDraw = true;
            previousMousePosition = Input.mousePosition;
        }
        
        // Item grabbed?
        if (draggedObject != null)
        {
            // Rotate object to be horizontal
            draggedObject.localRotation = Quaternion.Slerp(draggedObject.localRotation, Quaternion.Euler(90, 0f, 0f), Time.deltaTime * 15f);
            
            // Time to adjust position!
            Ray clickRay = mainCamera.ScreenPointToRay(Input.mousePosition);
            float cameraDistance;
            // The held tool follows the pointer's projection onto the board plane. If the ray
            // misses the plane, the tool stays where it was.
            if (boardPlane.Raycast(clickRay, out cameraDistance))
            {
                // Try project mouse on plane
                draggedObject.position = clickRay.origin + clickRay.direction * cameraDistance;
                
                // Finally clamp
                float clampX = Mathf.Clamp(draggedObject.localPosition.x, adjustedBoardTopRightPoint.x, adjustedBoardBottomLeftPoint.x);
                float clampY = Mathf.Clamp(draggedObject.localPosition.y, adjustedBoardBottomLeftPoint.y, adjustedBoardTopRightPoint.y);
                // The x clamp takes the adjusted top-right x as its minimum, so it relies on the
                // board's local x decreasing from bottom-left to top-right. Local z is set to 0 to
                // keep the tool on the plane.
                draggedObject.localPosition = new Vector3(clampX, clampY, 0);
            }
        }
        
        // Touching?
        if (Input.touches.Length != 0)
        {
            RaycastHit hitInfo;
            Ray clickRay = mainCamera.ScreenPointToRay(Input.touches[0].position);
            // Board hits count only within 10 units of the camera. A touch that misses the board
            // falls through to tool picking.
            if (boardCollider.Raycast(clickRay, out hitInfo, 10f))
            {
                // A non-null brush texture means a tool is held, which also means draggedObject
                // and its AudioSource exist for the audio calls below.
                if (drawMaterial.mainTexture != null)
                {
                    if (canDraw)
                    {
                        if (isDrawing)
                        {
                            // Paint Interpolated
                            Vector2 interpolationDelta = hitInfo.textureCoord - lastDrawCoord;
                            float interpolationMagnitude = interpolationDelta.magnitude;
                            // Stamp count for the segment keeps gaps under the stamp spacing. E.g.
                            // a 0.02 marker move gives 3 + 1 = 4 stamps 0.005 apart, starting at
                            // lastDrawCoord and stopping one step short of the current point.
                            int interpolationCount = (int)(interpolationMagnitude / brushInterpolationMagnitude) + 1;
                            Vector2 normalizedDelta = interpolationDelta * (1f / interpolationCount);
                            // All stamps of the segment share one GL quad batch.
                            PreparePaint();
                            for (int i = 0; i < interpolationCount; i++)
                            {
                                Paint(lastDrawCoord + normalizedDelta * i);
                            }
                            TerminatePaint();
                            
                            // Update perf
                            if (drawMaterial.mainTexture == eraserBrushTexture)
                            {
                                // Lengths are texture-coordinate distances scaled by 10. The exit
                                // handlers later add them to the cloud totals that statBValue and
                                // statCValue show in cm.
                                erasedLength += interpolationMagnitude * 10f;
                            }
                            else
                            {
                                drawnLength += interpolationMagnitude * 10f;
                            }
                            
                            // Update pitch
                            if (interpolationMagnitude != 0f)
                            {
                                // Pitch rises with per-frame movement, e.g. 0.02 gives 0.95. No
                                // movement sets pitch 0, which silences the looped clip without
                                // stopping it.
                                draggedObject.audio.pitch = 0.75f + (interpolationMagnitude * 10f);
                            }
                            else
                            {
                                draggedObject.audio.pitch = 0f;
                            }
                        }
                        else
                        {
                            PreparePaint();
                            // The first contact of a stroke stamps once and counts a fixed 0.01
                            // length.
                            Paint(hitInfo.textureCoord);
                            TerminatePaint();
                            
                            // Update perf
                            if (drawMaterial.mainTexture == eraserBrushTexture)
                            {
                                erasedLength += 0.01f;
                            }
                            else
                            {
                                drawnLength += 0.01f;
                            }
                            
                            draggedObject.audio.pitch = 1f;
                        }
                        
                        // Was not playing? Restart audio
                        if (draggedObject.audio.isPlaying == false)
                        {
                            // The clip loops, so it is started once and then only its pitch
                            // changes while the stroke continues.
                            draggedObject.audio.Play();
                        }
                        
                        // Upadte drawing position
                        isDrawing = true;
                        // Storing the hit point and clearing canDraw makes the next moved frame
                        // interpolate from here.
                        lastDrawCoord = hitInfo.textureCoord;
                        canDraw = false;
                        hasUnsavedChanges = true;
                    }
                    else
                    {
                        // Stop audio
                        if (draggedObject != null && draggedObject.audio.isPlaying == true)
                        {
                            draggedObject.audio.Stop();
                        }
                    }
                }
            }
            else
            {
                // Tools are picked or returned only on the frame a touch begins, so sliding off
                // the board picks nothing up.
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    // The mask 1 << 8 limits this raycast to layer 8.
                    if (Physics.Raycast(clickRay, out hitInfo, 10f, 1 << 8))
                    {
                        // Touching outside the board ends the current stroke, so the next board
                        // touch starts fresh.
                        isDrawing = false;
                        
                        // Stop audio
                        if (draggedObject != null && draggedObject.audio.isPlaying == true)
                        {
                            draggedObject.audio.Stop();
                        }
                        
                        // A collider named "Put Back Area" returns the held tool. Colliders whose
                        // names contain "marker" are picked up with their material color as ink.
                        // The eraser paints white with its own brush.
                        if (hitInfo.collider.name == "Put Back Area")
                        {
                            UnsetDraggedObject();
                        }
                        else if (hitInfo.collider == eraserCollider)
                        {
                            // Picking the tool already held is ignored, so its saved pose and
                            // audio source are not reset.
                            if (draggedObject != eraserCollider.transform)
                            {
                                SetDraggedObject(eraserCollider.transform, eraserBrushTexture, Color.white, eraserBrushSize, true);
                            }
                        }
                        else if (hitInfo.collider.name.Contains("marker"))
                        {
                            if (draggedObject != hitInfo.collider.transform)
                            {
                                SetDraggedObject(hitInfo.collider.transform, markerBrushTexture, hitInfo.collider.renderer.sharedMaterial.color, markerBrushSize, false);
                            }
                        }
                    }
                }
                else
                {
                    // A touch that continues off the board ends the stroke but keeps the tool.
                    isDrawing = false;
                    
                    // Stop audio
                    if (draggedObject != null && draggedObject.audio.isPlaying == true)
                    {
                        draggedObject.audio.Stop();
                    }
                }
            }
        }
        else
        {
            // With no touch the stroke ends. This is the only place the checkpoint is refreshed,
            // so the refresh happens after the finger lifts, not during drawing.
            isDrawing = false;
            
            // Stop audio
            if (draggedObject != null && draggedObject.audio.isPlaying == true)
            {
                draggedObject.audio.Stop();
            }
            
            // Refresh checkpoint
            if (hasUnsavedChanges == true)
            {
                // Same active-target swap as in Start.
                previousRenderTexture = RenderTexture.active;
                RenderTexture.active = boardRenderTexture;
                savedRenderTexutre.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);
                savedRenderTexutre.Apply();
                RenderTexture.active = previousRenderTexture;
                hasUnsavedChanges = false;
            }
        }
    }
    
    // ----------------------------------------------
    // INTERNAL METHODS
    // ----------------------------------------------
    
    protected void UnsetDraggedObject()
    {
        // Returns the held tool to where it was picked up and removes the AudioSource that
        // SetDraggedObject added. It also clears the brush texture, which stops LateUpdate from
        // painting. Does nothing when no tool is held.
        if (draggedObject == null)
        {
            return;
        }
        
        // Stop audio
        if (draggedObject.audio != null)
        {
            GameObject.Destroy(draggedObject.audio);
        }
        
        // Restore physical state
        draggedObject.transform.position = draggedObjectInitialPosition;
        draggedObject.transform.rotation = draggedObjectInitialRotation;
        
        // Unset
        draggedObject = null;
        drawMaterial.mainTexture = null;
    }
    
    protected void SetDraggedObject(Transform objectTransform, Texture2D brushTexture, Color brushColor, float brushSize, bool isEraser)
    {
        // Releases any held tool first, then configures the brush and records the new tool's pose
        // for UnsetDraggedObject to restore.
        UnsetDraggedObject();
        
        // Set
        draggedObject = objectTransform;
        drawMaterial.mainTexture = brushTexture;
        drawMaterial.color = brushColor;
        brushHalfSize = brushSize * 0.5f;
        brushInterpolationMagnitude = Mathf.Sqrt(brushHalfSize * brushHalfSize * 0.25f);
        
        draggedObjectInitialPosition = objectTransform.position;
        draggedObjectInitialRotation = objectTransform.rotation;
        
        // Change bounds
        draggedObjectExtents = draggedObject.GetComponent<MeshFilter>().sharedMesh.bounds.extents;
        // Mesh extents are scaled to world size. x spans the board's horizontal and z its
        // vertical, matching the 90-degree X rotation applied while dragging.
        draggedObjectExtents.Scale(draggedObject.lossyScale);
        adjustedBoardBottomLeftPoint = boardBottomLeftPoint.localPosition - (draggedObjectExtents.x * Vector3.right) + (draggedObjectExtents.z * Vector3.up);
        adjustedBoardTopRightPoint = boardTopRightPoint.localPosition + (draggedObjectExtents.x * Vector3.right) - (draggedObjectExtents.z * Vector3.up);
        
        // Audio!
        draggedObject.gameObject.AddComponent<AudioSource>();
        draggedObject.audio.playOnAwake = false;
        draggedObject.audio.loop = true;
        draggedObject.audio.pitch = 0f;
        draggedObject.audio.clip = isEraser ? eraserAudioClip : markerAudioClip;
    }
    
    protected void PreparePaint()
    {
        // Makes the board texture the GL target, saving the old target for TerminatePaint to
        // restore.
        previousRenderTexture = RenderTexture.active;
        RenderTexture.active = boardRenderTexture;
        // Discards only depth, so existing strokes stay in the color buffer and new stamps blend
        // over them.
        boardRenderTexture.DiscardContents(false, true);
        GL.PushMatrix();
        // LoadOrtho maps 0..1 on both axes to the target, so texture coordinates serve directly as
        // vertex positions.
        GL.LoadOrtho();
        drawMaterial.SetPass(0);
        GL.Begin(GL.QUADS);
    }
    
    protected void Paint(Vector2 textureCoord)
    {
        // Adds one square quad of side 2 * brushHalfSize, centered on textureCoord, with the whole
        // brush texture mapped onto it. Valid only between PreparePaint and TerminatePaint.
        GL.TexCoord2(0f, 0f);
        GL.Vertex3(textureCoord.x - brushHalfSize, textureCoord.y - brushHalfSize, 0);
        GL.TexCoord2(1f, 0f);
        GL.Vertex3(textureCoord.x + brushHalfSize, textureCoord.y - brushHalfSize, 0);
        GL.TexCoord2(1f, 1f);
        GL.Vertex3(textureCoord.x + brushHalfSize, textureCoord.y + brushHalfSize, 0);
        GL.TexCoord2(0f, 1f);
        GL.Vertex3(textureCoord.x - brushHalfSize, textureCoord.y + brushHalfSize, 0);
    }
    
    protected void TerminatePaint()
    {
        // Closes the quad batch and restores the matrix and render target saved by PreparePaint.
        GL.End();
        GL.PopMatrix();
        RenderTexture.active = previousRenderTexture;
    }
    
    // ----------------------------------------------
    // EVENT RECEIVERS
    // ----------------------------------------------
    
    public void SettingsReturnButtonTap()
    {
        // Ends the session: adds this session's time and lengths to the cloud totals, saves them,
        // and animates back to the menu. AbandonButtonTap does the same and also shows an ad.
        gameIsActive = false;
        UnsetDraggedObject();
        JCloudData.SetFloat("Whiteboard_Time", JCloudData.GetFloat("Whiteboard_Time") + gameTime);
        JCloudData.SetFloat("Whiteboard_Drawn", JCloudData.GetFloat("Whiteboard_Drawn") + drawnLength);
        JCloudData.SetFloat("Whiteboard_Erased", JCloudData.GetFloat("Whiteboard_Erased") + erasedLength);
        JCloudData.Save();
        GameManager.instance.GameDidEnd();
        GUICameraManager.instance.DisableMainCameraUI();
        StartCoroutine(TransitionToMainMenu());
        topLeftPanel.panel.Dismiss();
        topRightPanel.panel.Dismiss();
    }

    private IEnumerator TransitionToMainMenu()
    {

        // Plays the menu-to-whiteboard camera animation backwards from its end. It waits for it to
        // finish before re-enabling the book menu camera and the main UI.
        mainCamera.animation["Camera From Main Menu To Whiteboard"].speed = -1f;
        mainCamera.animation["Camera From Main Menu To Whiteboard"].time = mainCamera.animation["Camera From Main Menu To Whiteboard"].length;
        mainCamera.animation.Play("Camera From Main Menu To Whiteboard");
        while (mainCamera.animation.isPlaying)
        {
            yield return null;
        }
        bookMenu.renderCamera.enabled = true;
        GUICameraManager.instance.EnableMainCameraUI();
    }
    
    public override void DidPickGameFromMenu()
    {
        // Shows the side panels and resets the session counters.
        topLeftPanel.panel.BringIn();
        topRightPanel.panel.BringIn();
        CommenceGame();
    }
    
    public void AbandonButtonTap()
    {
        gameIsActive = false;
        UnsetDraggedObject();
        JCloudData.SetFloat("Whiteboard_Time", JCloudData.GetFloat("Whiteboard_Time") + gameTime);
        JCloudData.SetFloat("Whiteboard_Drawn", JCloudData.GetFloat("Whiteboard_Drawn") + drawnLength);
        JCloudData.SetFloat("Whiteboard_Erased", JCloudData.GetFloat("Whiteboard_Erased") + erasedLength);
        JCloudData.Save();
        GameManager.instance.GameDidEnd();
        GUICameraManager.instance.DisableMainCameraUI();
        StartCoroutine(TransitionToMainMenu());
        topLeftPanel.panel.Dismiss();
        topRightPanel.panel.Dismiss();
        AdManager.ShowAd(10f);
    }
    
    private void CommenceGame()
    {
        // Counters are reset here because the exit handlers add them to the cloud totals. Without
        // the reset, a later session would add earlier amounts again.
        gameIsActive = true;
        gameTime = 0f;
        drawnLength = 0f;
        erasedLength = 0f;
    }
    
    private void DidInvalidateRenderTextures()
    {
        // Restores the board from the last checkpoint. Returns early if Start has not yet created
        // the checkpoint.
        if (savedRenderTexutre == null)
        {
            return;
        }
        Graphics.Blit(savedRenderTexutre, boardRenderTexture);
    }
}
