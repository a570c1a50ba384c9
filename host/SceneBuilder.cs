// The scene "main" as the engine would load it: its objects with the project's components, the prefabs, and every
// inspector reference. Unity's scene data is rebuilt here in code; Wire() plays the inspector: for each serialized
// field left empty it sets what the scene holds (strings "", lists, serializable classes, the one object of a type,
// a prefab, or a child object named after the field).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost
{
	public static class SceneBuilder
	{
		/// <summary>
		/// Build fills it through ??= only if Program left it null.
		/// </summary>
		public static string VisionUrl = Environment.GetEnvironmentVariable("GAME_VISION_URL");
		/// <summary>
		/// Root objects of every build. Survivors of a reload stay in the list, and destroyed ones
		/// are pruned at the next Build.
		/// </summary>
		public static readonly List<GameObject> Roots = new List<GameObject>();
		/// <summary>
		/// Inactive parent of all prefab templates; null until BuildPrefabs first runs.
		/// </summary>
		static Transform prefabs;
		/// <summary>
		/// Templates keyed by field name or prefab name, so every field that names the same prefab
		/// gets the same object.
		/// </summary>
		static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
		/// <summary>
		/// Every component added through AddComps since the last Build. Ref searches it for the
		/// single existing object of a type.
		/// </summary>
		static readonly List<Component> made = new List<Component>();
		/// <summary>
		/// True while prefab templates are being wired. Ref then leaves non-UI object references
		/// empty and skips the single-object lookup.
		/// </summary>
		static bool inPrefab;

		public static void Build()
		{
			// Any scene load the game asks for rebuilds this scene; the scene name is ignored.
			Engine.SceneLoader = name => Build();
			UnityEngine.Screen.width = 1920; UnityEngine.Screen.height = 1080;
			// The persistent data folder must exist before the game reads or writes its files.
			System.IO.Directory.CreateDirectory(Application.persistentDataPath);
			// Unity's bool conversion is false for destroyed objects, so this drops roots that a
			// reload destroyed.
			Roots.RemoveAll(r => !r);
			made.Clear();
			// Prefab templates are built only once and reused by every later build.
			if (!prefabs) BuildPrefabs();

			var cam = Root("Main Camera", typeof(Camera), typeof(HandleTouch));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0.25f, 5f, 0f);
			// An orthographic camera turned 90° about x, so it looks straight down on the map.
			cam.transform.rotation = Quaternion.Euler(90, 0, 0);
			var camera = cam.GetComponent<Camera>();
			camera.orthographic = true; camera.orthographicSize = 6.5f;
			// Not on the camera: a reloaded scene's camera removes itself (HandleTouch keeps the first one), the bloom must stay.
			var bloom = Root("CameraManager", typeof(CameraManager));
			// The bloom field gets a plain Behaviour on the same object.
			bloom.GetComponent<CameraManager>().fastBloom = bloom.AddComponent<Behaviour>();
			cam.GetComponent<HandleTouch>().dragShell = templates["dragShell"];

			// Tagged so that the game can find the controller by tag; its service components share
			// its object.
			var gcGo = Root("GameController", typeof(GameController), typeof(AWSMobileAnalytics), typeof(AWSSNSManager), typeof(NotificationManager), typeof(UnityAdsManager));
			gcGo.tag = "GameController";
			var gc = gcGo.GetComponent<GameController>();
			var mapGo = Root("Map", typeof(MapClass));
			var map = mapGo.GetComponent<MapClass>();
			map.backgroundImage = Make(mapGo.transform, "Background", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			map.mapEdge = Make(mapGo.transform, "Map Edge", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			map.circuitCloseParticleSys = Make(mapGo.transform, "Circuit Close", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			map.circuitDistantParticleSys = Make(mapGo.transform, "Circuit Distant", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			map.nebulaParticleSys = Make(mapGo.transform, "Nebula", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			map.buildAreaPrefab = templates["buildAreaPrefab"]; map.goalAreaPrefab = templates["goalAreaPrefab"];
			// Materials with no shader are used only as named references.
			map.buildAreaMaterial = new Material((Shader)null) { name = "Build Area" }; map.simAreaMaterial = new Material((Shader)null) { name = "Sim Area" };

			var canvas = Root("Canvas", typeof(RectTransform), typeof(Canvas), typeof(UIController));
			// The tag by which the UI hub is found.
			canvas.tag = "UiController";
			var ui = canvas.GetComponent<UIController>();
			Root("EventSystem", typeof(EventSystem));
			Root("AudioManager", typeof(AudioManager));
			Root("SpriteSheetManager", typeof(SpriteSheetManager));
			Root("EveryplayManager", typeof(EveryplayManager));
			Root("FailRestartManager", typeof(FailRestartManager));
			Root("UnityIAPManager", typeof(UnityIAPManager));
			// Last: its Start loads the player's data, which needs the map's and the GameController's Start to have run.
			var cs = Root("CloudServices", typeof(CloudServicesManager), typeof(LambdaServices), typeof(EmailService)).GetComponent<CloudServicesManager>();

			gc.solarFieldStruct = templates["StructSolarField"]; gc.solarTurretStruct = templates["StructSolarTurret"];
			gc.connectorStruct = templates["StructConnector"]; gc.batteryStruct = templates["StructBattery"];
			gc.bambooFieldStruct = templates["StructBambooField"]; gc.cspTowerStruct = templates["StructCSPTower"];
			gc.windTurbineStruct = templates["StructWindTurbine"]; gc.geothermalFieldStruct = templates["StructGeothermalField"];
			gc.sparqInstancePrefab = templates["sparqInstancePrefab"];
			// The enemy templates in the order Crawler, Hatcher, Grunt, Centurion, keyed as
			// Enemy() stores them.
			gc.inspectorEnemyDictionaryPrefabs = new List<GameObject> { templates["EnemyCrawler"], templates["EnemyHatcher"], templates["EnemyGrunt"], templates["EnemyCenturion"] };
			gc.infoText = Make(Make(canvas.transform, "Debug").transform, "Info Text", typeof(Text)).GetComponent<Text>();
			// The parent "Debug" object is turned off, so the info text starts hidden.
			gc.infoText.transform.parent.gameObject.SetActive(false);

			// The panels of the UI hub first, so that the other components find them as the one object of their type.
			WireAll(ui);
			// Layout and the gc assignments below read objects that WireAll has just created.
			Layout(ui, gc, map);
			gc.buildUI = ui.buildUI;
			gc.simulateUI = ui.simulateUIManager.gameObject;
			gc.canvas = canvas.GetComponent<Canvas>();
			// ToList takes snapshots, because wiring adds objects and components during the loop.
			// Fields that already hold a value are skipped, so wiring the UI hub again changes
			// nothing.
			foreach (var r in Roots.ToList()) foreach (var c in r.GetComponentsInChildren<MonoBehaviour>(true).ToList()) WireAll(c);
			foreach (var v in made.OfType<GoogleVisionApiManager>()) { v.url = VisionUrl ??= GameStubs.GoogleVisionStandIn.Start(); v.apiKey = "stand-in"; } // no call leaves this machine
			ui.frenemyPanelManager.frenemyDictionary = null; // Unity serializes no Dictionary: null until the frenemies are first loaded (MoreSparqsManager.LoadFrenemies)
			// Bind runs after Layout, since it uses the panels as Layout nested them.
			Bind(ui, cs, gc, map);
			foreach (var name in new[] { "dialogPanel", "toolTipPanel", "dragHud", "endSimulationManager", "simulateUIManager", "programSimulationManager", "worldMapManager",
				"settingsPanelManager", "triviaManager", "structureInfoPanelManager", "structureMenuManager", "moreSparqsManager", "loginPanelManager",
				"frenemyPanelManager", "systemLogsPanel" })
				Obj(typeof(UIController).GetField(name).GetValue(ui))?.SetActive(false);
			ui.modalPanelGenerator.modalPanel.gameObject.SetActive(false);
			ui.modalPanelGenerator.sparqIcon = Resources.Load<Sprite>("sparq");

			// Awake order: the tagged GameController and UI hub first (others find them in Awake), then the rest.
			foreach (var r in Roots.OrderBy(r => r.tag == "GameController" ? 0 : r.tag == "UiController" ? 1 : 2).ToList()) if (r && !r.activeSelf) r.SetActive(true);
		}

		static GameObject Obj(object o) => o is GameObject g ? g : o is Component c ? c.gameObject : null;

		// A root object of the scene, inactive until the whole scene is wired (as Unity wakes a scene once it is loaded).
		static GameObject Root(string name, params Type[] comps)
		{
			var g = new GameObject(name);
			g.SetActive(false);
			Roots.Add(g);
			AddComps(g, comps);
			return g;
		}

		/// <summary>
		/// A RectTransform replaces the object's Transform rather than being a separate component.
		/// It is added only once and is not recorded in made.
		/// </summary>
		static void AddComps(GameObject g, Type[] comps)
		{
			foreach (var t in comps)
				if (t != typeof(RectTransform)) made.Add(g.AddComponent(t));
				else if (!(g.transform is RectTransform)) g.AddComponent<RectTransform>();
		}

		public static GameObject Make(Transform parent, string name, params Type[] comps)
		{
			var g = new GameObject(name);
			// A child becomes a UI object when its parent is one, when its first component is a
			// Graphic, or when any of its components is a UIBehaviour. Make(canvas.transform,
			// "Debug") therefore gets a RectTransform because of its parent alone.
			if (parent != null && (parent is RectTransform || typeof(Graphic).IsAssignableFrom(comps.FirstOrDefault() ?? typeof(object)) || comps.Any(c => typeof(UIBehaviour).IsAssignableFrom(c))))
				g.AddComponent<RectTransform>();
			// worldPositionStays is false, so the local position, rotation and scale stay as
			// created, relative to the parent.
			g.transform.SetParent(parent, false);
			AddComps(g, comps);
			return g;
		}

		static T Add<T>(Transform parent, string name) where T : Component => Make(parent, name, typeof(T)).GetComponent<T>();

		// "buildButton" -> "Build Button"; "structureInfoPanelManager" -> "Structure Info Panel".
		static string Nice(string n)
		{
			var s = new System.Text.StringBuilder();
			for (int i = 0; i < n.Length; i++)
			{
				// A space goes before a capital that follows a lowercase letter or a digit, and
				// before the last capital of a run of capitals when a lowercase letter follows it.
				// "loadingURLText" becomes "Loading URL Text". The first letter is capitalised,
				// and a final " Manager" is cut off.
				if (i > 0 && char.IsUpper(n[i]) && (char.IsLower(n[i - 1]) || char.IsDigit(n[i - 1]) || (i + 1 < n.Length && char.IsLower(n[i + 1]) && char.IsUpper(n[i - 1])))) s.Append(' ');
				s.Append(i == 0 ? char.ToUpper(n[i]) : n[i]);
			}
			var r = s.ToString();
			return r.EndsWith(" Manager") ? r.Substring(0, r.Length - 8) : r;
		}

		static void WireAll(Component root)
		{
			// Breadth-first: the components that Wire creates are wired in turn, so nested panels
			// get their own fields filled.
			var queue = new Queue<Component>(new[] { root });
			while (queue.Count > 0) foreach (var c in Wire(queue.Dequeue())) queue.Enqueue(c);
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			// Walks the base types until it reaches Unity's own assembly, so only the project's
			// fields are visited; DeclaredOnly keeps each level from repeating inherited fields.
			for (var t = type; t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) yield return f;
		}

		// Plays the inspector for one component; returns the components it created.
		static List<Component> Wire(Component c)
		{
			var created = new List<Component>();
			var fields = Fields(c.GetType()).ToList();
			foreach (var f in fields)
			{
				var ft = f.FieldType; var v = f.GetValue(c);
				// A field that already holds a value is left alone. For Unity objects the bool
				// conversion counts a destroyed object as empty.
				if (v is UnityEngine.Object o ? o : v != null) continue;
				if (ft == typeof(string)) f.SetValue(c, "");
				else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
				else if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
				{
					if (f.GetCustomAttribute<HideInInspector>() != null || f.GetCustomAttribute<ReadOnlyAttribute>() != null) continue;
					// several is true when the component has more than one field of this type. The
					// single-object lookup in Ref is then skipped, so each such field gets its own
					// object.
					var r = Ref(c, f, ft, fields.Count(x => x.FieldType == ft) > 1, created);
					if (r != null) f.SetValue(c, r);
				}
				else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(ft)) f.SetValue(c, Activator.CreateInstance(ft));
			}
			return created;
		}

		static UnityEngine.Object Ref(Component owner, FieldInfo f, Type ft, bool several, List<Component> created)
		{
			string n = f.Name;
			// A field named ...Prefab or ...prefab is filled from a template: either the template
			// object itself or its component of the field's type.
			if (n.EndsWith("Prefab") || n.EndsWith("prefab")) return Pick(Template(n, ft), ft);
			bool isComp = typeof(Component).IsAssignableFrom(ft);
			if (!isComp && ft != typeof(GameObject)) return null; // assets (sprites, clips, materials) stay empty
			if (inPrefab && !(owner.transform is RectTransform)) return null; // world prefabs are wired by hand
			// Outside prefabs, a lone field of a project type or of Canvas takes the first
			// existing component of that type. It must not be the owner itself and must not sit
			// inside a template.
			if (!inPrefab && !several && (ft.Assembly == typeof(GameController).Assembly || ft == typeof(Canvas)))
			{
				var same = made.FirstOrDefault(m => m && ft.IsInstanceOfType(m) && m != owner && !m.transform.IsChildOf(prefabs));
				if (same != null) return same;
			}
			if (ft.IsAbstract) return null;
			// A null entry in fieldComps means the component is added to the owner's own object
			// instead of to a child.
			if (fieldComps.TryGetValue(owner.GetType().Name + "." + n, out var fc) && fc == null) return owner.gameObject.AddComponent(ft);
			// A child object's components: the fieldComps entry; none for GameObject and Transform
			// fields; Image plus Button for a Button; otherwise only the field's type.
			var comps = fc ?? (!isComp || ft == typeof(Transform) || ft == typeof(RectTransform) ? new Type[0] : ft == typeof(Button) ? new[] { typeof(Image), ft } : new[] { ft });
			// A field "loginSubmitButton" gives a child "Login Submit Button" with Image and
			// Button, and Decorate then labels it "Login Submit". A field named just "button"
			// takes its owner's name.
			var g = Make(owner.transform, n == "button" ? owner.name + " Button" : Nice(n), comps);
			Decorate(g);
			// These are returned so that WireAll fills the new object's own fields too.
			created.AddRange(g.GetComponents<MonoBehaviour>());
			return ft == typeof(GameObject) ? g : ft == typeof(Transform) || ft == typeof(RectTransform) ? g.transform : g.GetComponent(ft);
		}

		// Fields whose object carries more than the field's type (null: the component sits on the owner's own object).
		static readonly Dictionary<string, Type[]> fieldComps = new Dictionary<string, Type[]>
		{
			["DialogPanel.text"] = new[] { typeof(Text), typeof(CanvasGroup) },
			["SystemLogsPanel.simulationsTab"] = new[] { typeof(Text), typeof(Button) },
			["SystemLogsPanel.defenseTab"] = new[] { typeof(Text), typeof(Button) },
			["StructureMenuManager.collectButton"] = new[] { typeof(Image), typeof(Button), typeof(CanvasGroup) },
			["StructureMenuManager.canvasGroup"] = null,
			["LogPanel.noReplayText"] = new[] { typeof(Text), typeof(Button) },
		};

		// What a UI control carries in its scene: a label under a button, a caption under a dropdown, a text under an input.
		static void Decorate(GameObject g)
		{
			// The label is the object name without " Button", so a button made for
			// "loginSubmitButton" can be found by its label "Login Submit".
			if ((g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null) && g.GetComponent<Text>() == null) Add<Text>(g.transform, "Text").text = g.name.Replace(" Button", "");
			if (g.GetComponent<InputField>() is InputField i) i.textComponent = Add<Text>(g.transform, "Text");
			if (g.GetComponent<Dropdown>() is Dropdown d) d.captionText = Add<Text>(g.transform, "Label");
		}

		static UnityEngine.Object Pick(GameObject g, Type ft) => g == null ? null : ft == typeof(GameObject) ? g : g.GetComponent(ft);

		// A prefab: an inactive template kept outside the scene (as an asset is), copied by Instantiate.
		static readonly Dictionary<string, Type[]> prefabComps = new Dictionary<string, Type[]>
		{
			["buildingGroupPrefab"] = new[] { typeof(RectTransform), typeof(BuildingGroup) },
			["amountMarkerPrefab"] = new[] { typeof(RectTransform), typeof(Text), typeof(DestroyByTime) },
			["damageMarkerPrefab"] = new[] { typeof(RectTransform), typeof(Text), typeof(DestroyByTime) },
			["logPanelPrefab"] = new[] { typeof(RectTransform), typeof(Image), typeof(LogPanel) },
			["enemySpawnButtonPrefab"] = new[] { typeof(RectTransform), typeof(Image), typeof(Button), typeof(EnemySpawnButton) },
			["collectionFountainPrefab"] = new[] { typeof(ParticleSystem), typeof(CollectionFountainManager) },
			["HealthbarPrefab"] = new[] { typeof(RectTransform), typeof(Image) },
			["enemiesUsedPrefab"] = new[] { typeof(RectTransform), typeof(EnemiesUsedPanel) },
			["frenemyButtonPrefab"] = new[] { typeof(RectTransform), typeof(FrenemyButtonManager), typeof(CloneName) },
			["optionButtonPrefab"] = new[] { typeof(RectTransform), typeof(MoreSparqsOptionButtonManager), typeof(CloneName) },
			["supplyPackPrefab"] = new[] { typeof(RectTransform), typeof(SupplyPackPanelManager), typeof(CloneName) },
			["packContentsPrefab"] = new[] { typeof(RectTransform), typeof(PackContentsPanelManager) },
		};

		static GameObject Template(string n, Type ft)
		{
			// An existing template is reused unless it was destroyed.
			if (templates.TryGetValue(n, out var g) && g) return g;
			// Names missing from prefabComps get a RectTransform, plus the field's component type
			// when that is a Component other than Transform.
			var comps = prefabComps.TryGetValue(n, out var cs) ? cs : typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform) ? new[] { typeof(RectTransform), ft } : new[] { typeof(RectTransform) };
			// "logPanelPrefab" becomes the template "Log Panel" under the inactive prefab root.
			g = Make(prefabs, Nice(n).Replace(" Prefab", ""), comps);
			templates[n] = g;
			foreach (var d in g.GetComponents<DestroyByTime>()) { d.lifetime = 1.5f; d.actuallyDestroy = true; }
			if (g.GetComponent<CollectionFountainManager>() is CollectionFountainManager cf) cf.particleSystem = g.GetComponent<ParticleSystem>();
			if (g.GetComponent<Button>() != null) Add<Text>(g.transform, "Text");
			// The flag is saved and restored, because Template is reached both from inside
			// BuildPrefabs and while the scene is being wired.
			bool was = inPrefab; inPrefab = true;
			foreach (var c in g.GetComponents<MonoBehaviour>()) WireAll(c);
			inPrefab = was;
			if (g.GetComponent<LogPanel>() is LogPanel log)
			{
				// Persistent listeners, unlike listeners added at run time, are serialized with
				// the button, so every Instantiate copy of the log panel keeps them.
				UnityEditor.Events.UnityEventTools.AddPersistentListener(log.replayButton.onClick, log.LaunchReplay);
				UnityEditor.Events.UnityEventTools.AddPersistentListener(log.noReplayText.GetComponent<Button>().onClick, log.ShowModalReplayLocked);
			}
			return g;
		}

		// ---------------------------------------------------------------- prefabs (built once; they outlive scene loads)
		static void BuildPrefabs()
		{
			templates.Clear();
			var root = new GameObject("Prefabs");
			// An inactive, DontDestroyOnLoad root keeps the templates' scripts from waking and
			// keeps them alive across scene loads.
			root.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(root);
			prefabs = root.transform;
			inPrefab = true;

			templates["buildAreaPrefab"] = Area("Build Area", false);
			templates["goalAreaPrefab"] = Area("Goal Area", true);

			var shell = Make(prefabs, "Drag Shell", typeof(S_Dragable));
			var sd = shell.GetComponent<S_Dragable>();
			sd.spriteImageRend = Add<SpriteRenderer>(shell.transform, "Shadow Image");
			sd.baseImageRend = Add<SpriteRenderer>(shell.transform, "Base Image");
			sd.turretImageRend = Add<SpriteRenderer>(shell.transform, "Turret Image");
			Make(shell.transform, "Pulse", typeof(NeonPulse));
			Add<SpriteFlicker>(shell.transform, "Flicker").enabled = false;
			templates["dragShell"] = shell;

			var sparq = Make(prefabs, "Sparq", typeof(SphereCollider), typeof(SparqInstance));
			sparq.tag = "Sparq";
			sparq.GetComponent<SphereCollider>().isTrigger = true;
			templates["sparqInstancePrefab"] = sparq;

			Structure("StructSolarField", "solarField", 2, typeof(S_SolarField), false);
			Structure("StructSolarTurret", "solarTurret", 1, typeof(S_SolarTurret), true);
			Structure("StructConnector", "connector", 1, typeof(S_Connector), false);
			Structure("StructBattery", "battery", 1, typeof(S_Battery), false);
			Structure("StructBambooField", "bambooField", 2, typeof(S_BambooField), false);
			Structure("StructCSPTower", "cspTower", 1, typeof(S_CSPTower), true);
			Structure("StructWindTurbine", "windTurbine", 1, typeof(S_WindTurbine), true);
			Structure("StructGeothermalField", "geothermalField", 2, typeof(S_GeothermalField), false);
			foreach (var e in new[] { "Crawler", "Hatcher", "Grunt", "Centurion" }) Enemy(e);

			// Wires every template at the end, with inPrefab still true, so only UI references
			// inside them get filled.
			foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true).ToList()) WireAll(c);
			inPrefab = false;
		}

		static GameObject Area(string name, bool goal)
		{
			var g = Make(prefabs, name, typeof(MeshRenderer), typeof(BoxCollider), typeof(MapSectionClass));
			g.transform.rotation = Quaternion.Euler(90, 0, 0);
			var s = g.GetComponent<MapSectionClass>();
			s.meshRenderer = g.GetComponent<MeshRenderer>();
			s.boxCollider = g.GetComponent<BoxCollider>();
			s.boxCollider.isTrigger = true;
			s.boxCollider.size = new Vector3(1, 1, 2);
			return g;
		}

		/// <summary>
		/// Twelve attachment points. Structure places each one from its name.
		/// </summary>
		static readonly string[] connectorPositions = { "rightUp", "rightDown", "leftUp", "leftDown", "upRight", "upLeft", "downRight", "downLeft", "right", "left", "up", "down" };

		static GameObject Structure(string name, string type, float size, Type cls, bool turret)
		{
			var g = Make(prefabs, name, typeof(BoxCollider), typeof(AudioSource), typeof(StructureHealth), cls);
			g.tag = "Structure";
			// Scaled in x and z by the footprint size. Children at ±0.5 therefore sit on the
			// structure's edges.
			g.transform.localScale = new Vector3(size, 1, size);
			g.GetComponent<BoxCollider>().size = new Vector3(1, 0.5f, 1);
			var sc = g.GetComponent<StructureClass>();
			sc.structureType = type;
			sc.healthScript = g.GetComponent<StructureHealth>();
			sc.healthScript.deathExplosion = Explosion("Explosion " + type);
			var t = g.transform;
			// Only the connector has its base images under a group object of their own.
			var baseGroup = type == "connector" ? Make(t, "Base Image Group").transform : t;
			sc.baseSpriteOutlineRend = Add<SpriteRenderer>(baseGroup, "Base Outline Image");
			sc.baseSpriteColorRend = Add<SpriteRenderer>(baseGroup, "Base Color Image");
			sc.brokenSpriteRend = Add<SpriteRenderer>(t, "Broken Image");
			sc.brokenSpriteRend.gameObject.SetActive(false);
			var ready = Make(t, "Energy Ready");
			sc.energyReadySpriteRend = Add<SpriteRenderer>(ready.transform, "Energy Ready Image");
			ready.SetActive(false);
			sc.structureSelectedImage = Make(t, "Selected Image", typeof(SpriteRenderer));
			sc.structureSelectedImage.SetActive(false);
			if (type != "connector")
			{
				sc.cim = Add<ConnectionImagesManager>(t, "Connection Images");
				sc.cim.sc = sc;
				// Each SpriteRenderer field of the connection manager gets a child renderer named
				// after the field.
				foreach (var f in Fields(typeof(ConnectionImagesManager)).Where(f => f.FieldType == typeof(SpriteRenderer))) f.SetValue(sc.cim, Add<SpriteRenderer>(sc.cim.transform, Nice(f.Name)));
			}
			if (turret)
			{
				var tur = Make(t, "Turret").transform;
				sc.turretSpriteOutlineRend = Add<SpriteRenderer>(tur, "Outline Image");
				sc.turretSpriteColorRend = Add<SpriteRenderer>(tur, "Color Image");
				sc.shotSpawn = Make(tur, "Shot Spawn").transform;
				sc.shotSpawn.localPosition = new Vector3(0, 0, 0.5f);
			}
			// Only these four types get a trigger capsule for detecting enemies and a range image,
			// which starts hidden.
			if (type == "solarTurret" || type == "cspTower" || type == "windTurbine" || type == "geothermalField")
			{
				var d = Make(t, "Detect Enemy", typeof(CapsuleCollider), typeof(DetectEnemy));
				d.GetComponent<DetectEnemy>().structure = sc;
				sc.rangeCollider = d.GetComponent<CapsuleCollider>();
				sc.rangeCollider.isTrigger = true;
				sc.rangeSpriteRend = Add<SpriteRenderer>(t, "Range Image");
				sc.rangeSpriteRend.sprite = Resources.Load<Sprite>("range");
				sc.rangeSpriteRend.gameObject.SetActive(false);
			}
			foreach (var p in connectorPositions)
			{
				var c = Make(t, "Connector " + p, typeof(BoxCollider), typeof(StructureConnector));
				c.tag = "Connector";
				var sco = c.GetComponent<StructureConnector>();
				sco.connectorPosition = p; sco.structureClass = sc;
				// The first word picks the side: right or up gives +0.5, left or down gives −0.5.
				// A capitalised suffix shifts along the edge: Up or Right +0.25, Down or Left
				// −0.25, none 0. Names starting with right or left put the side on x and the shift
				// on z; the others swap them. "rightUp" gives (0.5, 0, 0.25) and "downLeft" gives
				// (−0.25, 0, −0.5).
				float side = p.StartsWith("right") || p.StartsWith("up") ? 0.5f : -0.5f, off = p.EndsWith("Up") || p.EndsWith("Right") ? 0.25f : p.EndsWith("Down") || p.EndsWith("Left") ? -0.25f : 0f;
				bool horizontal = p.StartsWith("right") || p.StartsWith("left");
				c.transform.localPosition = horizontal ? new Vector3(side, 0, off) : new Vector3(off, 0, side);
				var box = c.GetComponent<BoxCollider>();
				box.isTrigger = true;
				// Divided by the structure's scale, so every connector box is 0.2 world units
				// wide: for size 2, 0.1 × 2.
				box.size = new Vector3(0.2f / size, 0.5f, 0.2f / size);
			}
			switch (sc)
			{
				case S_SolarTurret st:
					sc.shot = Shot("Solar Bolt", "Projectile"); st.bolt3b = Shot("Solar Bolt 3B", "Projectile"); break;
				case S_CSPTower csp:
					// The tower's first arc doubles as its ordinary shot.
					csp.arc1 = Arc("Arc 1"); csp.arc2 = Arc("Arc 2"); csp.arc3 = Arc("Arc 3"); sc.shot = csp.arc1; break;
				case S_WindTurbine wt:
					// The blades go under the "Turret" object, which is the parent of the turret
					// outline image.
					var blades = sc.turretSpriteOutlineRend.transform.parent;
					wt.topCollider = Blade(blades, "Top Blade"); wt.leftCollider = Blade(blades, "Left Blade"); wt.rightCollider = Blade(blades, "Right Blade"); break;
				case S_Battery b:
					b.explosion3b = Explosion("Explosion battery 3B");
					var fill = Make(t, "Fill").transform;
					foreach (var f in Fields(typeof(S_Battery)).Where(f => f.Name.StartsWith("batteryFill"))) f.SetValue(b, Add<SpriteRenderer>(fill, Nice(f.Name)));
					break;
				case S_SolarField sf: sf.explosion3b = Explosion("Explosion solarField 3B"); break;
				case S_Connector co: co.explosion3b = Explosion("Explosion connector 3B"); break;
			}
			templates[name] = g;
			return g;
		}

		static DamageByContact Blade(Transform parent, string name)
		{
			var g = Make(parent, name, typeof(BoxCollider), typeof(DamageByContact));
			g.tag = "Weapon";
			g.GetComponent<BoxCollider>().isTrigger = true;
			return g.GetComponent<DamageByContact>();
		}

		static GameObject Explosion(string name)
		{
			// A trigger sphere that deals its damage within radius, then is destroyed after 1 s.
			var g = Make(prefabs, name, typeof(SphereCollider), typeof(ParticleSystem), typeof(DamageWithinRadius), typeof(DestroyByTime));
			g.GetComponent<SphereCollider>().isTrigger = true;
			g.GetComponent<SphereCollider>().radius = 1.5f;
			var d = g.GetComponent<DestroyByTime>(); d.lifetime = 1f; d.actuallyDestroy = true;
			return g;
		}

		static GameObject Shot(string name, string tag)
		{
			var g = Make(prefabs, name, typeof(SphereCollider), typeof(Rigidbody), typeof(DestroyByContact), typeof(Mover), typeof(Seeker), typeof(DestroyByTime));
			g.tag = tag;
			g.GetComponent<SphereCollider>().isTrigger = true; g.GetComponent<SphereCollider>().radius = 0.15f;
			g.GetComponent<Rigidbody>().useGravity = false;
			g.GetComponent<Mover>().speed = 6f;
			g.GetComponent<DestroyByTime>().lifetime = 3f; // a shot is fired again and again: it goes inactive, as after a hit
			// A separate hit-effect template under the prefab root, which DestroyByContact spawns.
			var hit = Make(prefabs, name + " Hit", typeof(ParticleSystem), typeof(DestroyByTime));
			hit.GetComponent<DestroyByTime>().lifetime = 0.5f;
			g.GetComponent<DestroyByContact>().explosion = hit;
			return g;
		}

		static GameObject Arc(string name) => Make(prefabs, name, typeof(ArcReactor_Arc));

		static void Enemy(string name)
		{
			var g = Make(prefabs, "Enemy" + name, typeof(CapsuleCollider), typeof(Rigidbody), typeof(AudioSource), typeof(Animator), typeof(HealthScript), typeof(EnemyClass));
			g.tag = "Enemy";
			var col = g.GetComponent<CapsuleCollider>(); col.isTrigger = true; col.radius = 0.25f;
			// Kinematic and without gravity, so enemies move only through their own scripts.
			g.GetComponent<Rigidbody>().useGravity = false; g.GetComponent<Rigidbody>().isKinematic = true;
			var e = g.GetComponent<EnemyClass>();
			e.type = name.ToLower();
			e.animator = g.GetComponent<Animator>();
			e.healthScript = g.GetComponent<HealthScript>();
			e.healthScript.deathExplosion = Make(prefabs, "Enemy Death " + name, typeof(ParticleSystem), typeof(DestroyByTime));
			e.shot = Shot("Enemy Shot " + name, "Enemy Projectile");
			e.shotSpawn = Make(g.transform, "Shot Spawn").transform;
			e.shotSpawn.localPosition = new Vector3(0, 0, 0.3f);
			Make(g.transform, "Image", typeof(SpriteRenderer));
			// Stored under "Enemy" + name, the keys that Build reads for the controller's enemy
			// list.
			templates["Enemy" + name] = g;
		}

		// ---------------------------------------------------------------- where the scene nests, names and fills what Wire() cannot know
		static void Layout(UIController ui, GameController gc, MapClass map)
		{
			var hud = ui.buildUI.transform;
			// These controls move under the build HUD, so they are hidden and shown with it.
			foreach (var c in new Component[] { ui.buildButton, ui.simulateButton, ui.systemLogsButton, ui.quickLoginButton, ui.worldMapButton, ui.novisShopButton,
				ui.mapUIManager, ui.cloakManager, ui.purgoUIManager, ui.upperRightGroup.transform, ui.microGridsGroup.transform })
				c.transform.SetParent(hud, false);
			ui.networkCountText.transform.SetParent(ui.microGridsGroup.transform, false);
			var badge = Make(ui.systemLogsButton.transform, "Defense Badge");
			ui.defenseBadgeText.transform.SetParent(badge.transform, false);
			// The defense badge starts hidden.
			badge.SetActive(false);
			ui.toolTipText.transform.SetParent(ui.toolTipPanel.transform, false);
			ui.loadingBarImage.transform.SetParent(ui.titleLoadingPanel.transform, false);
			// First sibling, so the hex background is drawn behind the hub's other UI.
			ui.hexBackgroundImage.transform.SetAsFirstSibling();
			ui.enemySpawnPanel.SetParent(ui.simulateUIManager.transform, false);
			foreach (var (g, n) in new[] { (ui.energyGroup, "Energy"), (ui.sparqsGroup, "SPARQs"), (ui.creditsGroup, "Credits") })
				Make(g.transform, n, typeof(ResourceGroupManager));
			ui.toolTipPanel.AddComponent<Image>(); ui.toolTipPanel.AddComponent<Button>();
			var loading = Make(canvasOf(ui), "Loading Panel", typeof(Image), typeof(LoadingPanelManager), typeof(RandomGameTips));
			loading.SetActive(false);
			Make(canvasOf(ui), "Supply Packs Panel", typeof(Image), typeof(SupplyPacksManager)).SetActive(false);

			var ps = ui.programSimulationManager;
			foreach (var (elp, type) in new[] { (ps.gruntEnemyLoadPanel, "grunt"), (ps.centurionEnemyLoadPanel, "centurion"), (ps.crawlerEnemyLoadPanel, "crawler"), (ps.hatcherEnemyLoadPanel, "hatcher") })
				elp.name = "Load Panel " + type;
			var wm = ui.worldMapManager;
			// Six map buttons, "Map 01" to "Map 06".
			wm.mapButtons = Enumerable.Range(1, 6).Select(i => Add<StructurePanelButtonManager>(wm.transform, "Map " + i.ToString("00"))).ToArray();
			ui.triviaManager.answerButtons = Enumerable.Range(1, 4).Select(i => { var b = Make(ui.triviaManager.transform, "Answer " + i, typeof(Image), typeof(Button)); Add<Text>(b.transform, "Text"); return b.GetComponent<Button>(); }).ToArray();
			var sip = ui.structureInfoPanelManager;
			foreach (var f in Fields(typeof(StructureInfoPanelManager)).Where(f => f.Name.EndsWith("SPBM")))
			{
				var spbm = (StructurePanelButtonManager)f.GetValue(sip);
				// "solarFieldSPBM" gives the panel "Solar Field", its button "Solar Field Button"
				// and the label "Solar Field".
				spbm.name = Nice(f.Name.Replace("SPBM", ""));
				spbm.button.name = spbm.name + " Button";
				spbm.button.GetComponentInChildren<Text>(true).text = spbm.name;
			}
			foreach (var c in Fields(typeof(StructureInfoPanelManager)).Where(f => f.Name.EndsWith("SPBM")).Select(f => (Component)f.GetValue(sip)).Append(sip.buildButton)) c.transform.SetParent(sip.buildPanel.transform, false);
			// Persistent false-argument listeners, so the build and upgrade buttons close the info
			// panel.
			UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(sip.buildButton.onClick, sip.gameObject.SetActive, false);
			UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(sip.structureUpgradeButton.onClick, sip.gameObject.SetActive, false);
			foreach (var star in new[] { ui.mapUIManager.networkStarManager, ui.mapUIManager.cleanAirStarManager, ui.mapUIManager.energyStarManager }) star.button.name = star.name;
			foreach (var sup in new[] { sip.sup1, sip.sup2, sip.sup3A, sip.sup3B }) Add<Text>(sup.lockPanel.transform, "Lock").text = "LOCKED";
			var upgrades = Make(ui.novisShopManager.transform, "Upgrades").transform;
			for (int pos = 0; pos < 14; pos++)
			{
				// Two upgrades per tier, tiers 0 to 6. Position 9 is Builder Bots, even positions
				// are Energy Storage, and odd ones alternate by tier between Recycle Amount and
				// Cloak Duration. Position 3 is tier 1: Cloak Duration, level 2, amount 2, cost
				// 1500. Position 4 is tier 2: Energy Storage, amount 7500, cost 3000.
				int tier = pos / 2;
				var pu = Add<PurgoUpgrade>(upgrades, "Upgrade " + pos);
				pu.tag = "Purgo Upgrade";
				pu.position = pos; pu.level = tier + 1;
				pu.type = pos == 9 ? "Builder Bots" : pos % 2 == 0 ? "Energy Storage" : tier % 2 == 0 ? "Recycle Amount" : "Cloak Duration";
				pu.amount = pu.type == "Builder Bots" ? 1 : pu.type == "Energy Storage" ? 2500 * (tier + 1) : pu.type == "Recycle Amount" ? 5 : 2;
				pu.cost = new[] { 500, 1500, 3000, 6000, 10000, 15000, 25000 }[tier];
			}
			foreach (var (sup, level) in new[] { (sip.sup1, "1"), (sip.sup2, "2"), (sip.sup3A, "3A"), (sip.sup3B, "3B") })
				sup.mainPanelButton.GetComponentInChildren<Text>(true).text = "Level " + level;
			var smm = ui.structureMenuManager;
			Make(smm.finishBuildButton.transform, "Cost", typeof(UpgradeButton));
			var pum = ui.purgoUIManager;
			for (int i = 0; i < 2; i++)
			{
				var bot = Make(pum.transform, "Builder Bot " + i).transform;
				(i == 0 ? pum.builderBotMaskImage0 : pum.builderBotMaskImage1).transform.SetParent(bot, false);
				(i == 0 ? pum.builderBotIconImage0 : pum.builderBotIconImage1).transform.SetParent(bot, false);
			}
			var msm = ui.moreSparqsManager;
			foreach (var c in new Component[] { msm.frenemyCodeText, msm.frenemyCodeCircleImage }) c.transform.SetParent(msm.frenemyCodeGroup.transform, false);
			foreach (var c in new Component[] { msm.rawImage, msm.noCameraIconText, msm.noPhotoDescriptionText }) c.transform.SetParent(msm.googleVisionApiManager.transform, false);
			msm.rechargeCostText.transform.SetParent(msm.rechargeButton.transform, false);
		}

		static Transform canvasOf(UIController ui) => ui.transform;

		// ---------------------------------------------------------------- buttons bound in the scene to methods with no caller in the code
		static void Bind(UIController ui, CloudServicesManager cs, GameController gc, MapClass map)
		{
			// Run-time listeners: they live only on the objects they are added to.
			void On(Button b, UnityEngine.Events.UnityAction a) => b.onClick.AddListener(a);
			Button New(Component parent, string name, UnityEngine.Events.UnityAction a)
			{
				var b = Make(parent.transform, name, typeof(Image), typeof(Button)).GetComponent<Button>();
				Add<Text>(b.transform, "Text").text = name.Replace(" Button", "");
				On(b, a);
				return b;
			}
			// The first T under the hub, inactive ones included.
			GameObject Panel<T>() where T : Component => ui.GetComponentInChildren<T>(true).gameObject;
			var sip = ui.structureInfoPanelManager;
			On(ui.buildButton, () => sip.ShowStructureInfoBuild("solarField"));
			On(ui.simulateButton, ui.SetupSimulationConfig);
			On(ui.systemLogsButton, () => ui.systemLogsPanel.gameObject.SetActive(true));
			On(ui.quickLoginButton, () => ui.loginPanelManager.Init("login"));
			On(ui.worldMapButton, ui.worldMapManager.Open);
			var shop = ui.novisShopManager.gameObject.AddComponent<CanvasGroup>();
			// Kept active (PurgoClass finds its tiles by tag when the data loads) and hidden by its CanvasGroup.
			void Shop(bool open) { shop.alpha = open ? 1 : 0; shop.interactable = open; if (open) { shop.gameObject.SetActive(true); ui.novisShopManager.SetPurgoUpgradeInfo(); } }
			// Hidden from the start without being deactivated. Only opening the shop activates it
			// and refreshes its upgrade info.
			Shop(false);
			On(ui.novisShopButton, () => Shop(true));
			On(ui.toolTipPanel.GetComponent<Button>(), ui.HideToolTip);
			On(ui.sparqsGroup.GetComponentInChildren<ResourceGroupManager>(true).button, () => ui.moreSparqsManager.gameObject.SetActive(true));
			On(ui.creditsGroup.GetComponentInChildren<ResourceGroupManager>(true).button, () => Shop(true));
			On(ui.simulateUIManager.endSimulationButton, ui.ShowSimulationCompleteDialog);
			New(ui.buildUI.transform, "Map Button", map.ToggleMap);
			New(ui.mapUIManager, "Ratings Button", ui.mapUIManager.ShowRatingsTooltip);
			foreach (var f in Fields(typeof(StructureInfoPanelManager)).Where(f => f.Name.EndsWith("SPBM")))
			{
				// A fresh local for each iteration, so each button opens its own type:
				// "solarFieldSPBM" opens "solarField".
				string type = f.Name.Replace("SPBM", "");
				On(((StructurePanelButtonManager)f.GetValue(sip)).button, () => sip.ShowStructureInfoBuild(type));
			}
			var ps = ui.programSimulationManager;
			foreach (var elp in new[] { ps.gruntEnemyLoadPanel, ps.centurionEnemyLoadPanel, ps.crawlerEnemyLoadPanel, ps.hatcherEnemyLoadPanel })
			{
				New(elp, "Load Button", elp.AddEnemyToQueue);
				On(elp.cancelButton, elp.CancelLoad);
			}
			var lp = ui.loginPanelManager;
			On(lp.loginSubmitButton, lp.Login); On(lp.resetPasswordButton, lp.ResetPassword); On(lp.changePasswordButton, () => lp.GoToChangePassword(false));
			On(lp.registerSubmitButton, lp.Register); On(lp.changePasswordSubmitButton, lp.ChangePassword); On(lp.newGameButton, lp.StartNewGame);
			On(lp.closeButton, () => lp.gameObject.SetActive(false));
			New(lp, "Register Button", lp.GoToRegister); New(lp, "Login Button", () => lp.GoToLogin(false));
			var fp = ui.frenemyPanelManager;
			On(fp.acceptRequestButton, fp.AcceptFrenemyRequest); On(fp.claimRewardButton, fp.ClaimFrenemyReward);
			New(fp.requestFrenemyElements.transform, "Send Request Button", fp.SendFrenemyRequest);
			// The request form and the selected frenemy's details (the SPARQ amount in a row of its own, which the panel hides).
			fp.emailInputField.transform.SetParent(fp.requestFrenemyElements.transform, false);
			foreach (var c in new Component[] { fp.emailAddressText, fp.detailDateAcceptedText, fp.detailLastActiveText, fp.acceptRequestButton, fp.claimRewardButton })
				c.transform.SetParent(fp.existingFrenemyElements.transform, false);
			fp.detailSparqAmount.transform.SetParent(Make(fp.existingFrenemyElements.transform, "Sparq Amount Row").transform, false);
			fp.claimRewardSparqText.transform.SetParent(fp.claimRewardButton.transform, false);
			var sl = ui.systemLogsPanel;
			On(sl.simulationsTab, () => sl.ToggleLogShowing(true)); On(sl.defenseTab, () => sl.ToggleLogShowing(false));
			New(sl, "Everyplay Button", () => EveryplayManager.instance.LaunchEveryplay());
			New(ui.settingsPanelManager, "Email Bug Button", () => cs.emailService.SendBugEmail());
			New(ui.moreSparqsManager.frenemyCodeGroup.transform, "Code Button", ui.moreSparqsManager.ToggleFullScreenCode);
			New(ui.novisShopManager, "Supply Packs Button", () => Panel<SupplyPacksManager>().SetActive(true));
			var smm = ui.structureMenuManager;
			On(smm.repairAllButton, () => { gc.UpdateRepairAllCost(); gc.RepairAllStructures(); });
			New(ui.novisShopManager, "Close Button", () => Shop(false));
			foreach (var pu in ui.novisShopManager.GetComponentsInChildren<PurgoUpgrade>(true))
				pu.mainPanelButton.GetComponentInChildren<Text>(true).text = pu.type + " +" + pu.amount + (pu.type == "Recycle Amount" ? "%" : pu.type == "Cloak Duration" ? " h" : "");
			foreach (var panel in new Component[] { sip, ui.programSimulationManager, ui.worldMapManager, ui.settingsPanelManager, ui.moreSparqsManager,
				ui.frenemyPanelManager, ui.systemLogsPanel, ui.GetComponentInChildren<SupplyPacksManager>(true) })
			{
				// Captured per panel, so each close button hides only its own panel.
				var g = panel.gameObject;
				New(panel, "Close Button", () => g.SetActive(false));
			}
		}
	}

	// Names each More SPARQs option, supply pack and frenemy copy after its id (a frenemy: its email, or "Request"), so that a player can click one ("click unityAds/Option Button").
	public class CloneName : MonoBehaviour
	{
		/// <summary>
		/// Runs only on the copies, since the templates sit under an inactive root. A frenemy copy
		/// with no frenemy or no email is named "Request". A copy that is neither an option nor a
		/// frenemy is taken to be a supply pack.
		/// </summary>
		void Start() { var o = GetComponent<MoreSparqsOptionButtonManager>(); var f = GetComponent<FrenemyButtonManager>(); name = o != null ? o.id : f != null ? f.frenemy?.email ?? "Request" : GetComponent<SupplyPackPanelManager>().supplyPack.abbreviation; }
	}
}
