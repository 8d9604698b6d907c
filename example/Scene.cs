// The game's scene, made in code in place of the engine's scene file: the objects that it holds,
// with the real components from src/, wired as the code expects. Art is blank. What the code
// finds by name, shares or counts is built by hand; the other references are filled in one step
// with blank objects named after their fields, as a scene file would hold them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds every object of the game through Make and keeps handles on them. The public fields are
/// the roots that Host and other code reach. The private fields are the shared parts that Share
/// hands to each game, plus the two parents for templates and blanks.
/// </summary>
public class Scene
{
	/// <summary>
	/// Both the inkpot "ink" objects and the pencils get this layer, and it also goes into the
	/// memory manager's gameplayRaycastLayer. Changing the constant therefore moves the objects and
	/// the raycast setting together.
	/// </summary>
	public const int MemoryLayer = 9;
	public Camera mainCamera;
	public CameraManager cameraManager;
	public GUICameraManager guiCameraManager;
	public BookMenu bookMenu;
	public BookMenuRenderer bookRenderer;
	public GameManager gameManager;
	public SettingsManager settingsManager;
	public BottomPanel bottomPanel;
	public MemoryManager memory;
	public PaintManager whiteboard;
	public TankManager tank;
	public PlaneManager plane;
	public LabyrinthManager labyrinth;
	/// <summary>
	/// Parent of the template objects: the text overlay, the ink drop, the projectile, trails and
	/// the explosion. It is switched off in Build, so every template under it is inactive in the
	/// hierarchy.
	/// </summary>
	private Transform prefabs;
	/// <summary>
	/// Parent of every object that Blank makes. It sits 1000 units below the scene's origin, away
	/// from the desks.
	/// </summary>
	private Transform blanks;
	private GameObject fireworksCamera;
	private UIPanel stickyNotePanel;
	private TopLeftPanel topLeftPanel;
	private TopRightPanel topRightPanel;
	private RibbonManager ribbonPanel;
	private MobileJoystick mobileJoystick;
	private Animation cameraAnimation;
	private VictoryCameraManager victoryCameraManager;

	/// <summary>Starts the player loop afresh and loads the scene into it.</summary>
	public static Scene Load()
	{
		// The loop is reset before anything is built, so a second Load starts from an empty set of
		// objects rather than adding to the first.
		PlayerLoop.Reset();
		PlayerLoop.BeginLoad();
		Scene scene = new Scene();
		// Build must run before FillBlanks. FillBlanks only fills references that are still empty,
		// so anything Build wires by hand is left as it is.
		scene.Build();
		scene.FillBlanks();
		PlayerLoop.EndLoad();
		return scene;
	}

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are relative to the parent. With a
	/// null parent the object is a root and the numbers are world coordinates.
	/// </summary>
	public static GameObject Make(string name, Transform parent, float x, float y, float z)
	{
		GameObject made = new GameObject(name);
		made.transform.parent = parent;
		made.transform.localPosition = new Vector3(x, y, z);
		return made;
	}

	/// <summary>
	/// Returns the collider so callers can store it or set isTrigger on it in the same expression.
	/// </summary>
	public static Collider Box(GameObject owner, float x, float y, float z)
	{
		Collider box = owner.AddComponent<Collider>();
		box.size = new Vector3(x, y, z);
		return box;
	}

	private static Material Paint(string name, float r, float g, float b)
	{
		// The material gets an empty shader string. Only its name and colour carry meaning here.
		return new Material("") { name = name, color = new Color(r, g, b) };
	}

	private static Renderer Painted(GameObject owner, Material material)
	{
		Renderer renderer = owner.AddComponent<Renderer>();
		renderer.sharedMaterial = material;
		return renderer;
	}

	private static Quaternion Look(Vector3 from, Vector3 at)
	{
		// Faces from `from` towards `at`. For BookView (0, 1.5, -1.5) looking at the origin, the
		// direction is (0, -1.5, 1.5): down and forward at 45 degrees.
		return Quaternion.LookRotation(at - from);
	}

	/// <summary>A camera clip that flies between two views, each a position and a point looked at.</summary>
	private void CameraClip(string name, Vector3 from, Vector3 fromAt, Vector3 to, Vector3 toAt)
	{
		// Every camera clip lasts one second and carries a pose. The start and end views are the
		// two positions, each turned by Look towards its point.
		AnimationClip clip = new AnimationClip { name = name, length = 1f, hasPose = true };
		clip.startPosition = from;
		clip.startRotation = Look(from, fromAt);
		clip.endPosition = to;
		clip.endRotation = Look(to, toAt);
		// The clip is registered under its own name, which is how it is looked up by name later.
		this.cameraAnimation.AddClip(clip, name);
	}

	private void Build()
	{
		// Switching this root off makes every template under it inactive, while the templates
		// themselves stay active.
		this.prefabs = Make("Prefabs", null, 0f, 0f, 0f).transform;
		this.prefabs.gameObject.SetActive(false);
		this.blanks = Make("Blanks", null, 0f, -1000f, 0f).transform;
		this.BuildCameras();
		this.BuildPanels();
		this.BuildBook();
		this.BuildMemory();
		this.BuildWhiteboard();
		this.BuildTank();
		this.BuildPlane();
		this.BuildLabyrinth();
		// The five games are listed in the same order as the names in BuildCameras: Memory,
		// Whiteboard, Tank, Plane, Labyrinth.
		this.gameManager.gameArray = new Game[] { this.memory, this.whiteboard, this.tank, this.plane, this.labyrinth };
		// Runs after every Build step, so each shared part Share looks up already exists.
		foreach (Game game in this.gameManager.gameArray)
		{
			this.Share(game);
		}
	}

	/// <summary>
	/// Where the main camera starts: 1.5 above and 1.5 in front of the book, which sits at the
	/// origin.
	/// </summary>
	private static readonly Vector3 BookView = new Vector3(0f, 1.5f, -1.5f);

	private void BuildCameras()
	{
		// The camera is placed at BookView and turned towards the origin, which is the same view
		// the "From Main Menu" clips start from.
		GameObject main = Make("Main Camera", null, BookView.x, BookView.y, BookView.z);
		main.tag = "MainCamera";
		main.transform.rotation = Look(BookView, Vector3.zero);
		this.mainCamera = main.AddComponent<Camera>();
		this.cameraAnimation = main.AddComponent<Animation>();
		this.cameraManager = main.AddComponent<CameraManager>();
		BlurEffect blur = main.AddComponent<BlurEffect>();
		// The blur starts switched off and is reachable only through the victory camera manager's
		// blurEffect field.
		blur.enabled = false;
		this.victoryCameraManager = main.AddComponent<VictoryCameraManager>();
		this.victoryCameraManager.blurEffect = blur;
		string[] games = { "Memory", "Whiteboard", "Tank", "Plane", "Labyrinth" };
		for (int i = 0; i < games.Length; i++)
		{
			// Desk i sits at x = 10 * (i + 1), in line with each game's root. For the tank, i = 2
			// gives (30, 1, -1.5), looking at (30, 0.5, 0).
			Vector3 desk = new Vector3(10f * (i + 1), 1f, -1.5f);
			Vector3 deskAt = new Vector3(desk.x, 0.5f, 0f);
			// The whiteboard's desk view is set apart: further back, at (20, 1, -2), and looking
			// level at the board's height rather than down.
			if (i == 1)
			{
				desk = new Vector3(20f, 1f, -2f);
				deskAt = new Vector3(20f, 1f, 0f);
			}
			this.CameraClip("Camera From Main Menu To " + games[i], BookView, Vector3.zero, desk, deskAt);
			// The memory game plays close and low, from (10, 1, -0.6) looking at (10, 0, -0.05).
			// The others play from 2 up and 1.5 back, for example (40, 2, -1.5) looking at (40, 0,
			// 0.5) for the plane.
			Vector3 play = new Vector3(desk.x, i == 0 ? 1f : 2f, i == 0 ? -0.6f : -1.5f);
			this.CameraClip("Camera From " + games[i] + " Menu To Game", desk, deskAt, play, new Vector3(desk.x, 0f, i == 0 ? -0.05f : 0.5f));
		}
		// Starts switched off. Share hands it to each game that has a public field called
		// fireworksCamera.
		this.fireworksCamera = Make("Fireworks Camera", null, 0f, 0f, 0f);
		this.fireworksCamera.SetActive(false);
	}

	private void BuildPanels()
	{
		GameObject gui = Make("GUI Camera", null, 0f, 0f, 0f);
		gui.AddComponent<Camera>();
		this.guiCameraManager = gui.AddComponent<GUICameraManager>();
		// The text overlay is a template under the inactive prefabs root, with two texts. The
		// points text sits 20 units below the main text.
		GameObject overlay = Make("Text Overlay", this.prefabs, 0f, 0f, 0f);
		Make("Overlay Text", overlay.transform, 0f, 0f, 0f).AddComponent<SpriteText>();
		Make("Overlay Points", overlay.transform, 0f, -20f, 0f).AddComponent<SpriteText>();
		this.guiCameraManager.textOverlayPrefab = overlay;
		GameObject bottom = Make("Bottom Panel", gui.transform, 0f, 0f, 0f);
		this.bottomPanel = bottom.AddComponent<BottomPanel>();
		this.bottomPanel.panel = bottom.AddComponent<UIPanel>();
		this.bottomPanel.instructionText = Make("Instruction", bottom.transform, 0f, 0f, 0f).AddComponent<SpriteText>();
		this.bottomPanel.timeText = Make("Time", bottom.transform, 0f, 0f, 0f).AddComponent<SpriteText>();
		this.bottomPanel.scoreText = Make("Score", bottom.transform, 0f, 0f, 0f).AddComponent<SpriteText>();
		GameObject topLeft = Make("Top Left Panel", gui.transform, 0f, 0f, 0f);
		this.topLeftPanel = topLeft.AddComponent<TopLeftPanel>();
		this.topLeftPanel.panel = topLeft.AddComponent<UIPanel>();
		GameObject topRight = Make("Top Right Panel", gui.transform, 0f, 0f, 0f);
		this.topRightPanel = topRight.AddComponent<TopRightPanel>();
		this.topRightPanel.panel = topRight.AddComponent<UIPanel>();
		GameObject ribbon = Make("Ribbon", gui.transform, 0f, 0f, 0f);
		this.ribbonPanel = ribbon.AddComponent<RibbonManager>();
		this.ribbonPanel.panel = ribbon.AddComponent<UIPanel>();
		this.ribbonPanel.ribbonText = Make("Ribbon Text", ribbon.transform, 0f, 0f, 0f).AddComponent<SpriteText>();
		this.stickyNotePanel = Make("Sticky Note", gui.transform, 0f, 0f, 0f).AddComponent<UIPanel>();
		GameObject joystick = Make("Mobile Joystick", gui.transform, 0f, 0f, 0f);
		this.mobileJoystick = joystick.AddComponent<MobileJoystick>();
		// The six panels are built while active and switched off only after their children and
		// components are added, so they start hidden.
		foreach (GameObject hidden in new GameObject[] { bottom, topLeft, topRight, ribbon, this.stickyNotePanel.gameObject, joystick })
		{
			hidden.SetActive(false);
		}
	}

	private void BuildBook()
	{
		GameObject menu = Make("Book Menu", null, 0f, 0f, 0f);
		this.bookMenu = menu.AddComponent<BookMenu>();
		menu.AddComponent<AudioSource>();
		// The audio source added on the line above sits next to the book menu component on the
		// same object; the page-flip sound is a named clip.
		this.bookMenu.pageFlipAudioClip = new AudioClip("Page Flip");
		GameObject book = Make("Book", menu.transform, 0f, 0f, 0f);
		this.bookMenu.book = book.AddComponent<MegaBook>();
		// The three pages and the three 3D buttons sit under the book object.
		this.bookMenu.page1 = Make("Page 1", book.transform, 0f, 0f, 0f).AddComponent<MegaModifyObject>();
		this.bookMenu.page2 = Make("Page 2", book.transform, 0f, 0f, 0f).AddComponent<MegaModifyObject>();
		this.bookMenu.page3 = Make("Page 3", book.transform, 0f, 0f, 0f).AddComponent<MegaModifyObject>();
		foreach (string button in new string[] { "Previous Button", "Next Button", "Play Button" })
		{
			Make(button, book.transform, 0f, 0f, 0f).AddComponent<UIButton3D>();
		}
		// The book's render camera and renderer sit 100 units below the menu. The menu and the
		// renderer hold the same camera.
		this.bookMenu.renderCamera = Make("Book Render Camera", menu.transform, 0f, -100f, 0f).AddComponent<Camera>();
		GameObject renderer = Make("Book Renderer", menu.transform, 0f, -100f, 0f);
		this.bookRenderer = renderer.AddComponent<BookMenuRenderer>();
		this.bookMenu.bookRenderer = this.bookRenderer;
		this.bookRenderer.renderCamera = this.bookMenu.renderCamera;
		// Three render targets of 1024 by 1024, one for each page slot.
		this.bookRenderer.slotTextures = new RenderTexture[3];
		for (int slot = 0; slot < 3; slot++)
		{
			this.bookRenderer.slotTextures[slot] = new RenderTexture(1024, 1024, 0) { name = "Page Slot " + slot };
		}
		// Each Layout call creates one page of the renderer and its texts. The field names passed
		// in must match BookMenuRenderer's public fields.
		this.Layout(renderer, "mainMenuPage", "mainMenuTitleText", "mainMenuSubtitleText");
		GameObject gameLeft = this.Layout(renderer, "gameLeftPage", "gameTitleText", "gameDescriptionText");
		// The game page's illustration is drawn by a white material under the left game page. Five
		// textures follow, one for each game in gameArray.
		this.bookRenderer.gameIllustrationRenderer = Painted(Make("gameIllustration", gameLeft.transform, 0f, 0f, 0f), Paint("Illustration", 1f, 1f, 1f));
		this.bookRenderer.gameIllustrations = new Texture2D[5];
		for (int i = 0; i < 5; i++)
		{
			this.bookRenderer.gameIllustrations[i] = new Texture2D(256, 256) { name = "Illustration " + i };
		}
		this.Layout(renderer, "gameRightPage", "statATitleText", "statAValueText", "statBTitleText", "statBValueText", "statCTitleText", "statCValueText");
		this.Layout(renderer, "settingsLeftPage", "settingsTitleText", "settingsDescriptionText");
		this.Layout(renderer, "settingsRightPage", "settingsSleepTitleText", "settingsSleepValueText");
		this.Layout(renderer, "creditsLeftPage", "creditsTitleText", "creditsLeftText");
		this.Layout(renderer, "creditsRightPage", "creditsRightText");
		GameObject managers = Make("Game Manager", null, 0f, 0f, 0f);
		this.gameManager = managers.AddComponent<GameManager>();
		// The game manager and the book menu refer to each other. Both links are set here, so
		// neither depends on FillBlanks.
		this.gameManager.bookMenu = this.bookMenu;
		this.bookMenu.gameManager = this.gameManager;
		this.settingsManager = Make("Settings Manager", null, 0f, 0f, 0f).AddComponent<SettingsManager>();
		this.settingsManager.bookMenu = this.bookMenu;
	}

	/// <summary>A page layout of the book renderer, with a text for each named field.</summary>
	private GameObject Layout(GameObject renderer, string pageField, params string[] textFields)
	{
		// Each page starts switched off and is stored in the renderer field whose name it carries.
		GameObject page = Make(pageField, renderer.transform, 0f, 0f, 0f);
		page.SetActive(false);
		// The field is found by name. A name that BookMenuRenderer lacks gives a null FieldInfo,
		// and SetValue then throws during Load.
		typeof(BookMenuRenderer).GetField(pageField).SetValue(this.bookRenderer, page);
		foreach (string textField in textFields)
		{
			// Each text object is named after the field it fills and parented under its page.
			typeof(BookMenuRenderer).GetField(textField).SetValue(this.bookRenderer, Make(textField, page.transform, 0f, 0f, 0f).AddComponent<SpriteText>());
		}
		return page;
	}

	/// <summary>The parts that the games share: panels, the sticky note, the victory effects and the book.</summary>
	private void Share(Game game)
	{
		// Fields are matched by their exact declared type. Any public field of a game whose type
		// is UIPanel gets the sticky note, and a field of a subtype or base type gets nothing.
		Dictionary<Type, object> shared = new Dictionary<Type, object>
		{
			{ typeof(BookMenu), this.bookMenu },
			{ typeof(BottomPanel), this.bottomPanel },
			{ typeof(TopLeftPanel), this.topLeftPanel },
			{ typeof(TopRightPanel), this.topRightPanel },
			{ typeof(RibbonManager), this.ribbonPanel },
			{ typeof(UIPanel), this.stickyNotePanel },
			{ typeof(VictoryCameraManager), this.victoryCameraManager },
			{ typeof(CameraManager), this.cameraManager },
			{ typeof(MobileJoystick), this.mobileJoystick }
		};
		// Only public fields are looked at, and a field is filled when its type is a key, whatever
		// its name.
		foreach (FieldInfo field in game.GetType().GetFields())
		{
			object value;
			if (shared.TryGetValue(field.FieldType, out value))
			{
				field.SetValue(game, value);
			}
		}
		// The fireworks camera is a plain GameObject and can't be matched by type, so it is
		// matched by the field name instead.
		FieldInfo fireworks = game.GetType().GetField("fireworksCamera");
		if (fireworks != null)
		{
			fireworks.SetValue(game, this.fireworksCamera);
		}
	}

	private void BuildMemory()
	{
		GameObject root = Make("Memory", null, 10f, 0f, 0f);
		this.memory = root.AddComponent<MemoryManager>();
		// The pencils and ink objects below get the same layer as this raycast setting.
		this.memory.gameplayRaycastLayer = MemoryLayer;
		this.memory.pencilOverAlpha = 0.5f;
		Box(Make("Table", root.transform, 0f, -0.05f, 0f), 2f, 0.1f, 2f);
		GameObject box = Make("Pencil Box", root.transform, 0f, 0f, 0.1f);
		this.memory.pencilBox = box;
		Animation lid = Make("top", box.transform, 0f, 0.05f, 0.2f).AddComponent<Animation>();
		lid.AddClip(new AnimationClip { name = "Pencil Box Close", length = 0.5f }, "Pencil Box Close");
		lid.AddClip(new AnimationClip { name = "Pencil Box Open", length = 0.5f }, "Pencil Box Open");
		GameObject pencils = Make("pencils", box.transform, 0f, 0f, 0f);
		// The eight colours and eight names go by the same index. Pencil and ink materials of one
		// index share a colour; for example, index 1 gives "Green Pencil" and "Green Ink", both
		// (0, 0.6, 0).
		float[,] colours = { { 1f, 0f, 0f }, { 0f, 0.6f, 0f }, { 0f, 0f, 1f }, { 1f, 1f, 0f }, { 1f, 0.5f, 0f }, { 0.5f, 0f, 0.5f }, { 0.5f, 0.3f, 0.1f }, { 0f, 0f, 0f } };
		string[] names = { "Red", "Green", "Blue", "Yellow", "Orange", "Purple", "Brown", "Black" };
		this.memory.pencilMaterials = new Material[8];
		this.memory.inkMaterials = new Material[8];
		for (int i = 0; i < 8; i++)
		{
			this.memory.pencilMaterials[i] = Paint(names[i] + " Pencil", colours[i, 0], colours[i, 1], colours[i, 2]);
			this.memory.inkMaterials[i] = Paint(names[i] + " Ink", colours[i, 0], colours[i, 1], colours[i, 2]);
			// The eight inkpots are spaced 0.1 apart along x, from -0.35 to 0.35, in front of the
			// box. Each pot's "ink" child holds the collider and the layer.
			GameObject pot = Make("inkpot_" + i, root.transform, -0.35f + 0.1f * i, 0.03f, -0.2f);
			GameObject ink = Make("ink", pot.transform, 0f, 0f, 0f);
			ink.layer = MemoryLayer;
			Box(ink, 0.06f, 0.06f, 0.06f);
		}
		this.memory.pencilGreyMaterial = Paint("Grey Pencil", 0.5f, 0.5f, 0.5f);
		this.memory.pencilOverMaterial = Paint("Pencil Over", 1f, 1f, 1f);
		// There are ten pencils against eight colours, spaced from -0.45 to 0.45, all painted grey
		// at first.
		for (int i = 0; i < 10; i++)
		{
			GameObject pencil = Make("pencil_" + i, pencils.transform, -0.45f + 0.1f * i, 0.02f, 0f);
			pencil.layer = MemoryLayer;
			Box(pencil, 0.05f, 0.02f, 0.3f);
			Painted(pencil, this.memory.pencilGreyMaterial);
		}
		// The ink drop template, with its splash particles, goes under the inactive prefabs root.
		GameObject drop = Make("Ink Drop", this.prefabs, 0f, 0f, 0f);
		Painted(drop, Paint("Ink Drop", 1f, 1f, 1f));
		Make("Splash", drop.transform, 0f, 0f, 0f).AddComponent<ParticleSystem>();
		this.memory.prefabInkdrop = drop;
		GameObject inkSurface = Make("Ink Surface", root.transform, 0f, 0f, -0.2f);
		Painted(inkSurface, Paint("Ink Surface", 1f, 1f, 1f));
		inkSurface.AddComponent<MemoryInkAnimation>().speedY = 0.5f;
	}

	private void BuildWhiteboard()
	{
		GameObject root = Make("Whiteboard", null, 20f, 0f, 0f);
		this.whiteboard = root.AddComponent<PaintManager>();
		GameObject board = Make("Board", root.transform, 0f, 1f, 0f);
		this.whiteboard.boardCollider = Box(board, 2f, 1f, 0.02f);
		Painted(board, new Material("") { name = "Board", mainTexture = new Texture2D(512, 512) { name = "Board Texture" } });
		Transform plane = Make("Board Plane", root.transform, 0f, 1f, -0.02f).transform;
		// The board plane is turned 180 degrees, which mirrors its local x. Bottom Left at local x
		// 1 lands at world x 19, and Top Right at local x -1 lands at world x 21, left and right
		// as seen from the desk.
		plane.localRotation = Quaternion.Euler(0f, 180f, 0f);
		this.whiteboard.boardPlaneTransform = plane;
		this.whiteboard.boardBottomLeftPoint = Make("Bottom Left", plane, 1f, -0.5f, 0f).transform;
		this.whiteboard.boardTopRightPoint = Make("Top Right", plane, -1f, 0.5f, 0f).transform;
		// The put-back tray and the three tools share layer 8. All are children of the turned
		// plane, below the board.
		GameObject tray = Make("Put Back Area", plane, 0f, -0.7f, 0f);
		tray.layer = 8;
		Box(tray, 2f, 0.2f, 0.1f);
		string[] tools = { "Eraser", "marker_red", "marker_blue" };
		for (int i = 0; i < tools.Length; i++)
		{
			// The tools are laid out at local x 0.5, 0 and -0.5: the eraser, then red, then blue.
			// The colour expression gives black for the eraser, (1, 0, 0) for red and (0, 0, 1)
			// for blue.
			GameObject tool = Make(tools[i], plane, 0.5f - 0.5f * i, -0.65f, 0.1f);
			tool.layer = 8;
			Collider toolCollider = Box(tool, 0.15f, 0.05f, 0.05f);
			// The mesh bounds match the collider's size.
			tool.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(0.15f, 0.05f, 0.05f)) };
			Painted(tool, Paint(tools[i], i == 1 ? 1f : 0f, 0f, i == 2 ? 1f : 0f));
			// Only the first tool's collider is stored, as the eraser collider.
			if (i == 0)
			{
				this.whiteboard.eraserCollider = toolCollider;
			}
		}
	}

	/// <summary>Targets and stars in the easy, normal and hard groups: each more than its mode lights at once (4, 6, 10), so a refill always finds one unlit.</summary>
	private static readonly int[] GroupSizes = { 6, 8, 12 };

	private void BuildTank()
	{
		GameObject root = Make("Tank Game", null, 30f, 0f, 0f);
		this.tank = root.AddComponent<TankManager>();
		this.tank.turnSpeed = 0.1f;
		root.AddComponent<AudioSource>();
		Box(Make("Floor", root.transform, 0f, -0.05f, 2f), 8f, 0.1f, 8f);
		GameObject body = Make("Tank", root.transform, 0f, 0.05f, 0f);
		// The tank body is linked in both directions: the manager holds its transform and
		// rigidbody, and the body's collision script holds the manager.
		this.tank.tank = body.transform;
		this.tank.tankRigidbody = body.AddComponent<Rigidbody>();
		body.AddComponent<TankCollisionManager>().manager = this.tank;
		Box(body, 0.2f, 0.1f, 0.3f);
		string[] wheels = { "FL", "FR", "ML", "MR", "RL", "RR" };
		for (int i = 0; i < wheels.Length; i++)
		{
			// i % 2 puts even wheels on the left (-0.1) and odd on the right (0.1). i / 2 picks
			// the row, giving z of 0.1, 0 and -0.1. "RR" (i = 5) sits at (0.1, -0.03, -0.1).
			WheelCollider wheel = Make("Wheel " + wheels[i], body.transform, i % 2 == 0 ? -0.1f : 0.1f, -0.03f, 0.1f - 0.1f * (i / 2)).AddComponent<WheelCollider>();
			wheel.size = new Vector3(0.02f, 0.04f, 0.04f);
			// The wheel is stored by field name, so TankManager needs a field "tankWheel" plus
			// each of the six suffixes.
			typeof(TankManager).GetField("tankWheel" + wheels[i]).SetValue(this.tank, wheel);
		}
		this.tank.cannonOutTransform = Make("Cannon Out", body.transform, 0f, 0.05f, 0.2f).transform;
		GameObject targets = Make("Tank Targets", root.transform, 0f, 0f, 0f);
		this.tank.tankTargets = targets.transform;
		string[] groups = { "Easy", "Normal", "Hard" };
		Material baseMaterial = Paint("Target", 1f, 1f, 1f);
		for (int g = 0; g < groups.Length; g++)
		{
			Transform group = Make(groups[g], targets.transform, 0f, 0f, 0f).transform;
			// Each group goes into the field named "tankTargets" plus its difficulty.
			typeof(TankManager).GetField("tankTargets" + groups[g]).SetValue(this.tank, group);
			for (int i = 0; i < GroupSizes[g]; i++)
			{
				// The targets in a group are 0.5 apart along x from -1.5, in the row z = 1.5 + g.
				// Hard's twelfth target lands at x 4, z 3.5. All targets start switched off and
				// share the one base material.
				GameObject target = Make("Tank Target", group, -1.5f + 0.5f * i, 0.1f, 1.5f + g);
				target.AddComponent<Rigidbody>();
				Painted(target, baseMaterial);
				Box(target, 0.2f, 0.2f, 0.05f);
				Box(Make("Tank Target Bullseyes", target.transform, 0f, 0f, -0.03f), 0.06f, 0.06f, 0.01f);
				target.SetActive(false);
			}
		}
		this.tank.tankTargetBaseMaterial = baseMaterial;
		GameObject projectile = Make("Tank Projectile", this.prefabs, 0f, 0f, 0f);
		// The projectile template holds an explosion template, and both sit under the inactive
		// prefabs root.
		projectile.AddComponent<TankProjectileManager>().projectileExplosionPrefab = Make("Explosion", this.prefabs, 0f, 0f, 0f);
		this.tank.projectilePrefab = projectile;
		GameObject trail = Make("Projectile Trail", this.prefabs, 0f, 0f, 0f);
		trail.AddComponent<TrailRenderer>();
		this.tank.projectileTrailPrefab = trail;
		this.tank.mobileFireButton = Make("Fire Button", root.transform, 0f, 0f, 0f).AddComponent<UIButton>();
		// The mobile fire button starts hidden.
		this.tank.mobileFireButton.gameObject.SetActive(false);
		Box(Make("doormaskshell", root.transform, 0f, 0.2f, -3f), 2f, 0.4f, 0.1f);
		this.tank.tankEngineAudioSource = Make("Tank Engine", body.transform, 0f, 0f, 0f).AddComponent<AudioSource>();
		this.tank.tankEngineAudioSource.clip = new AudioClip("Tank Engine");
	}

	private void BuildPlane()
	{
		GameObject root = Make("Plane Game", null, 40f, 0f, 0f);
		this.plane = root.AddComponent<PlaneManager>();
		GameObject body = Make("Toy Plane", root.transform, 0f, 0.1f, 0f);
		this.plane.plane = body.transform;
		this.plane.planeRigidbody = body.AddComponent<Rigidbody>();
		body.AddComponent<ToyPlaneManager>().planeManager = this.plane;
		Box(body, 0.2f, 0.05f, 0.2f);
		this.plane.planePropeller = Make("Propeller", body.transform, 0f, 0f, 0.1f).transform;
		this.plane.planeTrail = Make("Plane Trail", body.transform, 0f, 0f, 0f);
		// Besides the trail object on the plane, a separate trail template goes under the prefabs
		// root. Both carry the same name.
		this.plane.planeTrailPrefab = Make("Plane Trail", this.prefabs, 0f, 0f, 0f);
		this.plane.planeTrailPrefab.AddComponent<TrailRenderer>();
		Transform stars = Make("Stars", root.transform, 0f, 0f, 0f).transform;
		this.plane.stars = stars;
		string[] groups = { "Easy", "Normal", "Hard" };
		for (int g = 0; g < groups.Length; g++)
		{
			Transform group = Make(groups[g], stars, 0f, 0f, 0f).transform;
			typeof(PlaneManager).GetField("stars" + groups[g]).SetValue(this.plane, group);
			for (int i = 0; i < GroupSizes[g]; i++)
			{
				// The stars are 0.8 apart along x from -2, and each harder group is 0.3 higher and
				// 1 further away. Hard's last star sits at (6.8, 1.6, 4) relative to the root.
				GameObject star = Make("Star", group, -2f + 0.8f * i, 1f + 0.3f * g, 2f + g);
				Box(star, 0.2f, 0.2f, 0.2f);
				star.SetActive(false);
			}
		}
		Box(Make("doormaskshell", root.transform, 0f, 0.5f, -3f), 2f, 1f, 0.1f);
		this.plane.planeEngineAudioSource = Make("Plane Engine", body.transform, 0f, 0f, 0f).AddComponent<AudioSource>();
		this.plane.planeEngineAudioSource.clip = new AudioClip("Plane Engine");
	}

	private void BuildLabyrinth()
	{
		GameObject root = Make("Labyrinth", null, 50f, 0f, 0f);
		this.labyrinth = root.AddComponent<LabyrinthManager>();
		// The ball starts switched off. It is linked both ways with the labyrinth manager, and its
		// audio source holds the rolling clip.
		GameObject ball = Make("Labyrinth Ball", root.transform, -0.4f, 0.05f, -0.4f);
		this.labyrinth.labyrinthBall = ball.transform;
		this.labyrinth.labyrinthBallRigidbody = ball.AddComponent<Rigidbody>();
		ball.AddComponent<AudioSource>().clip = new AudioClip("Ball Rolling");
		LabyrinthBallManager ballManager = ball.AddComponent<LabyrinthBallManager>();
		ballManager.manager = this.labyrinth;
		Box(ball, 0.04f, 0.04f, 0.04f);
		ball.SetActive(false);
		GameObject board = Make("Labyrinth Board", root.transform, 0f, 0f, 0f);
		this.labyrinth.labyrinthGameArea = board.transform;
		this.labyrinth.labyrinthInputManager = board.AddComponent<LabyrinthInputManager>();
		// The input manager starts disabled.
		this.labyrinth.labyrinthInputManager.enabled = false;
		Box(Make("Plateau", board.transform, 0f, 0f, 0f), 1f, 0.02f, 1f);
		GameObject walls = Make("Walls", board.transform, 0f, 0f, 0f);
		Box(Make("Wall", walls.transform, 0f, 0.03f, 0.5f), 1f, 0.04f, 0.02f);
		Box(Make("Wall", walls.transform, 0f, 0.03f, -0.5f), 1f, 0.04f, 0.02f);
		// The three diamonds sit under a parent that starts switched off.
		GameObject diamonds = Make("Diamonds", board.transform, 0f, 0f, 0f);
		this.labyrinth.labyrinthDiamonds = diamonds;
		for (int i = 0; i < 3; i++)
		{
			GameObject diamond = Make("labyrinthdiamond", diamonds.transform, -0.2f + 0.2f * i, 0.03f, 0.1f);
			Box(diamond, 0.03f, 0.03f, 0.03f);
			diamond.AddComponent<LabyrinthDiamondManager>();
		}
		diamonds.SetActive(false);
		// A count of 0 gives an empty, inactive Stoppers group. The one stopper added next is
		// always part of it, and the Easy (2) and Normal (1) groups nest inside.
		this.labyrinth.labyrinthStoppers = this.Group(board, "Stoppers", "labyrinthcorkstopper", 0);
		Box(Make("labyrinthcorkstopper", this.labyrinth.labyrinthStoppers.transform, 0.45f, 0.03f, 0.45f), 0.04f, 0.04f, 0.04f);
		this.labyrinth.labyrinthStoppersEasy = this.Group(this.labyrinth.labyrinthStoppers, "Stoppers Easy", "labyrinthcorkstopper", 2);
		this.labyrinth.labyrinthStoppersNormal = this.Group(this.labyrinth.labyrinthStoppers, "Stoppers Normal", "labyrinthcorkstopper", 1);
		// The checkpoints group is empty and gets only the two difficulty groups: three easy and
		// two normal checkpoints.
		this.labyrinth.labyrinthCheckpoints = this.Group(board, "Checkpoints", null, 0);
		this.labyrinth.labyrinthCheckpointsEasy = this.Group(this.labyrinth.labyrinthCheckpoints, "Checkpoints Easy", "Checkpoint_", 3);
		this.labyrinth.labyrinthCheckpointsNormal = this.Group(this.labyrinth.labyrinthCheckpoints, "Checkpoints Normal", "Checkpoint_", 2);
		// The two fail zones and the win zone are triggers directly on the board, so they are
		// active whenever the board is.
		Box(Make("Failzone 1", board.transform, 0f, 0f, -0.2f), 0.05f, 0.02f, 0.05f).isTrigger = true;
		Box(Make("Failzone 2", board.transform, 0.2f, 0f, 0.3f), 0.05f, 0.02f, 0.05f).isTrigger = true;
		Box(Make("Winzone", board.transform, 0.4f, 0f, 0.4f), 0.05f, 0.02f, 0.05f).isTrigger = true;
	}

	/// <summary>An inactive group of objects; checkpoints are numbered along the way, easy ones 1, 3, 5, normal ones 2, 4.</summary>
	private GameObject Group(GameObject parent, string name, string childName, int count)
	{
		GameObject group = Make(name, parent.transform, 0f, 0f, 0f);
		for (int i = 0; i < count; i++)
		{
			// A name ending in "Easy" gets odd numbers 1, 3, 5 and any other name gets even
			// numbers 2, 4. The stopper groups use the number only for position.
			int number = name.EndsWith("Easy") ? 2 * i + 1 : 2 * i + 2;
			string child = childName == "Checkpoint_" ? "Checkpoint_" + number : childName;
			// x = -0.3 + 0.15 * number, so checkpoint 1 sits at -0.15, 2 at 0 and 5 at 0.45. Only
			// children named "Checkpoint_" are triggers; stoppers stay solid.
			Box(Make(child, group.transform, -0.3f + 0.15f * number, 0.03f, -0.3f + 0.1f * i), 0.04f, 0.04f, 0.04f).isTrigger = childName == "Checkpoint_";
		}
		// The group is switched off after its children are made, so they start inactive with it.
		group.SetActive(false);
		return group;
	}

	/// <summary>
	/// Gives every reference still empty a blank of its type named after its owner and field, as
	/// the scene file would: texts, buttons, sounds, materials, textures and plain objects. The
	/// camera's follow target stays empty, as the code sets it.
	/// </summary>
	private void FillBlanks()
	{
		foreach (GameObject owner in PlayerLoop.AllObjects())
		{
			// Only MonoBehaviour components are scanned. The engine's own components, such as
			// colliders, cameras and renderers, are never filled.
			foreach (MonoBehaviour component in owner.GetComponents<MonoBehaviour>())
			{
				foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					object value = field.GetValue(component);
					// An array counts as wired when it has any element. A Unity object counts as
					// wired through its own truth test, so a null reference is empty. Non-object
					// values such as numbers never match the branches below and stay as they are.
					bool wired = value is Array ? ((Array)value).Length > 0 : (value is UnityEngine.Object && (UnityEngine.Object)value);
					// Fields marked HideInInspector are skipped, along with any field named
					// followTarget.
					if (wired || field.IsDefined(typeof(HideInInspector), true) || field.Name == "followTarget")
					{
						continue;
					}
					// The blank is named after the owner object and the field. A field f on "Book
					// Menu" gives "Book Menu f".
					string name = owner.name + " " + field.Name;
					if (field.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType.GetElementType()))
					{
						Type element = field.FieldType.GetElementType();
						// An empty array of Unity objects gets two blanks, named with " 0" and "
						// 1".
						Array blanks = Array.CreateInstance(element, 2);
						blanks.SetValue(this.Blank(element, name + " 0"), 0);
						blanks.SetValue(this.Blank(element, name + " 1"), 1);
						field.SetValue(component, blanks);
					}
					else if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
					{
						field.SetValue(component, this.Blank(field.FieldType, name));
					}
				}
			}
		}
	}

	private object Blank(Type type, string name)
	{
		// A type declared outside the engine's assembly can't be made blank. Any such field left
		// empty makes Load throw with its owner and field in the message.
		if (type.Assembly != typeof(UnityEngine.Object).Assembly)
		{
			throw new InvalidOperationException(name + " must be wired by hand");
		}
		// Clips, materials and textures are made as bare assets, with no game object. A field
		// typed Texture gets a 1 by 1 Texture2D.
		if (type == typeof(AudioClip))
		{
			return new AudioClip(name);
		}
		if (type == typeof(Material))
		{
			return Paint(name, 1f, 1f, 1f);
		}
		if (type == typeof(Texture2D) || type == typeof(Texture))
		{
			return new Texture2D(1, 1) { name = name };
		}
		// Any other type gets a new object under the blanks root, returned as the object itself,
		// its transform, or a component of the field's type added to it.
		GameObject blank = Make(name, this.blanks, 0f, 0f, 0f);
		if (type == typeof(GameObject))
		{
			return blank;
		}
		return type == typeof(Transform) ? blank.transform : blank.AddComponent(type);
	}
}
