// The host example's scene builders: what Unity's scenes and prefabs held for the game's scripts
// (objects named, tagged and layered as the code looks them up, public fields wired, animation clips
// with their events). No art: renderers, textures and sounds are blank placeholders.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builders register by level index; each scene builder creates its objects anew on a load, while
/// the avatars, treasure box, clouds and blur branches made once in Prefabs live in static fields
/// and are handed to every Game build.
/// </summary>
public static class Scenes
{
	const int UILayer = 8, ButtonLayer = 9;
	/// <summary>
	/// Set after the first Register, so a second Driver.Start re-binds the scene builders but does
	/// not build the prefabs again.
	/// </summary>
	static bool registered;
	static GameObject gameFacebookPrefab, treasureBox, defaultCow, defaultChicken;
	static List<GameObject> avatars, clouds, blurBranches;

	public static void Register()
	{
		// These indices must match Driver.SceneNames, which turns the command-line word into the
		// number Host.LoadLevel receives.
		Host.RegisterScene(0, Game);
		Host.RegisterScene(1, Leaderboard);
		Host.RegisterScene(2, FacebookPanel);
		Host.RegisterScene(3, Json);
		Host.RegisterScene(4, Stream);
		Host.RegisterScene(5, VoiceFile);
		if (registered) return;
		registered = true;
		Host.Build(Prefabs);
	}

	// ---- helpers
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		// The parent is set before the local position, so x, y and z are relative to it; with no
		// parent they are world coordinates.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Sprite(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool visible = true)
	{
		// Each sprite gets a material of its own named after the object, so a change to one
		// renderer's material does not show on another.
		GameObject go = Obj(name, parent, x, y, z);
		Renderer r = go.AddComponent<Renderer>();
		r.material = new Material { name = name };
		r.enabled = visible;
		return go;
	}

	static TextMesh Text(string name, Transform parent, float x, float y, string text = "")
	{
		// The TextMesh sits on a sprite so the text has a Renderer that code can hide, as the
		// score does below.
		TextMesh t = Sprite(name, parent, x, y).AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	static BoxCollider Box(GameObject go, float w, float h, float d = 2)
	{
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.size = new Vector3(w, h, d);
		return c;
	}

	static Animation Anim(GameObject go, string clip, float length, params (float, string)[] events)
	{
		// Reuses an existing Animation so several calls stack clips on one component; each event
		// pair is a time in seconds and the method name called then. Clips added here do not loop.
		Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		a.AddClip(clip, length, false, events);
		return a;
	}

	static AudioClip Clip(string name, float seconds = 1)
	{
		// Silent mono clip at 8000 samples a second: a 0.2 s clip holds 1600 samples, a 30 s one
		// 240000.
		AudioClip c = AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false, false);
		c.name = name;
		return c;
	}

	static Texture2D Texture(string name) { return new Texture2D(8, 8) { name = name }; }

	static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

	// A button that the code raycasts, with its pressed-state child last.
	static GameObject Button(string name, Transform parent, float x, float y, int layer)
	{
		GameObject b = Sprite(name, parent, x, y);
		b.layer = layer;
		Box(b, 3, 2);
		Sprite("pressed", b.transform, 0, 0, 0, false);
		return b;
	}

	static GameObject AvatarButton(string name, Transform parent, float x, float y)
	{
		// The button object itself has no renderer: its normal sprite shows, its pressed sprite
		// starts hidden, and the controller is given both.
		GameObject b = Obj(name, parent, x, y, 3);
		b.layer = ButtonLayer;
		Box(b, 2.5f, 2.5f);
		PressButtonController press = b.AddComponent<PressButtonController>();
		press.button_Normal = Sprite("normal", b.transform);
		press.button_Pressed = Sprite("pressed", b.transform, 0, 0, 0, false);
		Anim(b, "button bounce", 0.5f);
		return b;
	}

	// ---- prefabs and assets, kept across scene loads
	static GameObject Avatar(string name, string tag)
	{
		// The tag tells chicken avatars from cow avatars. The normal child carries the idle clips;
		// the flying child starts inactive and holds the inflate and fly clips.
		GameObject root = Obj(name);
		root.tag = tag;
		GameObject normal = Obj("normal", root.transform);
		foreach (string clip in new[] { "loop 01", "loop 02", "loop 03", "loop 04", "Take 0010" }) Anim(normal, clip, 1.5f);
		Anim(normal, "Take 001", 1f);
		GameObject flying = Inactive(Obj("flying", root.transform));
		Anim(flying, "inflate", 0.8f);
		Anim(flying, "FLY", 0.5f);
		Anim(flying, "FLY02", 1f);
		return Host.Prefab(root);
	}

	static void Prefabs()
	{
		// Registered under this path so code that loads the prefab by that path gets this object
		// with its GameFacebook component.
		gameFacebookPrefab = Obj("GameFacebookPrefab");
		gameFacebookPrefab.AddComponent<GameFacebook>();
		Host.RegisterAsset("Prefabs/GameFacebookPrefab", Host.Prefab(gameFacebookPrefab));

		// The list order is the carousel order; the first entry also becomes every obstacle's
		// characterPrefab.
		avatars = new List<GameObject> { Avatar("Chicken Parent 05", "ChickenAvatar"), Avatar("Cow Parent 05", "CowAvatar"), Avatar("Chicken Parent 07", "ChickenAvatar") };
		defaultCow = Avatar("Default Cow", "CowAvatar");
		defaultChicken = Avatar("Default Chicken", "ChickenAvatar");

		treasureBox = Obj("Treasure Box");
		GameObject box = Obj("box_01", treasureBox.transform);
		box.AddComponent<AudioSource>();
		box.AddComponent<BoxAnimationController>().boxanimation04_Sound = Clip("box sound");
		// Each of the three idle clips calls RandomIdleAnimation at its end, after 1 s.
		for (int i = 1; i <= 3; i++) Anim(box, "my_box_animation_0" + i, 1f, (1f, "RandomIdleAnimation"));
		box.animation.playAutomatically = true;
		GameObject explo = Inactive(Obj("box_explo", treasureBox.transform));
		explo.AddComponent<AudioSource>();
		explo.AddComponent<BoxAnimationController>();
		// The explosion child starts inactive; once it is active its clip plays by itself and
		// calls BoxExplodeFinished at its end.
		Anim(explo, "explode", 1f, (1f, "BoxExplodeFinished")).playAutomatically = true;
		Host.Prefab(treasureBox);

		clouds = new List<GameObject>();
		blurBranches = new List<GameObject>();
		// Four passes make three clouds (the fourth pass skips) and four blur branches; Game reads
		// clouds[0] to clouds[2] and blurBranches[0] to blurBranches[3], so these counts must
		// hold.
		for (int i = 1; i <= 4; i++)
		{
			if (i <= 3) clouds.Add(Host.Prefab(Sprite("Cloud " + i)));
			blurBranches.Add(Host.Prefab(Sprite("Blur Branch " + i)));
		}
	}

	static GameObject Music(string tag, string clip)
	{
		GameObject music = Obj(tag);
		// The object is named and tagged alike so it can be found by that tag; its 30 s clip
		// loops.
		music.tag = tag;
		AudioSource source = music.AddComponent<AudioSource>();
		source.clip = Clip(clip, 30);
		source.loop = true;
		return music;
	}

	// ---- scene 0: the game
	static void Game()
	{
		Music("MusicNormal", "music normal").AddComponent<DontDestroyMusic1>();
		Music("MusicGameOver", "music game over").AddComponent<DontDestroyMusic2>();

		// camera with its intro Animator; the UI hangs from it
		GameObject cam = Obj("Main Camera", null, 0, 8, -50);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Animator intro = cam.AddComponent<Animator>();
		// The intro clip lasts 1.5 s and calls SetAnimator at its end; the Animator starts
		// disabled, so the clip does not run until something enables it.
		intro.SetClip(1.5f, (1.5f, "SetAnimator"));
		intro.enabled = false;
		Animation zoom = Anim(cam, "AvatarZoomOut", 0.5f);
		Anim(cam, "AvatarZoomIn", 0.5f);
		CameraScript cameraScript = cam.AddComponent<CameraScript>();
		// The UI hangs 10 units in front of the camera as its child, so it moves with the camera.
		GameObject ui = Obj("UI", cam.transform, 0, 0, 10);
		TextMesh score = Text("Score", ui.transform, 0, 18, "0");
		score.renderer.enabled = false;

		// the player
		GameObject player = Obj("Player");
		player.AddComponent<Rigidbody>();
		Box(player, 2, 2).enabled = false;
		player.AddComponent<AudioSource>();
		PlayerBehaviour pb = player.AddComponent<PlayerBehaviour>();
		Transform characterParent = Obj("CharacterParent", player.transform).transform;
		pb.chickenAudioSource = Obj("ChickenAudio", player.transform).AddComponent<AudioSource>();
		pb.hair_Animation_Chicken = Anim(Obj("Hair_Chicken", player.transform), "hair", 0.5f);
		pb.hair_Animation_Cow = Anim(Obj("Hair_Cow", player.transform), "hair", 0.5f);
		// Hair and death animations start as the chicken versions, the same kind as the first
		// avatar in the list.
		pb.hair_Animation = pb.hair_Animation_Chicken;
		foreach (string kind in new[] { "Chicken", "Cow" })
		{
			GameObject die = Inactive(Obj("Die_" + kind, player.transform));
			Animation a = Anim(die, "explode", 1f, (1f, "ExploAnimationTrigger"));
			// Each death child's ExploAnimation points back to the player; its explode clip calls
			// ExploAnimationTrigger after 1 s.
			die.AddComponent<ExploAnimation>().Character = pb;
			if (kind == "Chicken") pb.dieAnimation_Chicken = a; else pb.dieAnimation_Cow = a;
		}
		pb.dieAnimation = pb.dieAnimation_Chicken;
		pb.currentScore_TextMesh = score;
		pb.scoreText_Animation = Anim(score.gameObject, "score", 0.3f);
		pb.cameraAnimation = intro;
		pb.cameraScript = cameraScript;
		pb.scoreSparkle = Anim(Obj("ScoreSparkle", ui.transform), "sparkle", 0.5f);
		pb.titleAnimation = Anim(Sprite("Title", ui.transform, 0, 10), "Hide_title", 0.5f);
		pb.button_Pressed = Clip("button pressed", 0.2f);
		pb.jump_sound = Clip("jump", 0.3f);
		pb.chicken_inflate_sound = Clip("chicken inflate", 0.8f);
		pb.cow_inflate_sound = Clip("cow inflate", 0.8f);
		pb.chicken_loop_sound = Clip("chicken loop", 2f);
		pb.chicken_highPitch_sound = Clip("chicken high pitch", 1f);
		pb.cow_loop_sound = Clip("cow loop", 2f);
		pb.cow_highPitch_sound = Clip("cow high pitch", 1f);
		pb.explode_sound = Clip("explode", 1f);
		// Only ButtonLayer is in the mask: 1 << 9 = 512, so the avatar buttons are included and
		// the UILayer (8) buttons of the game-over screen are not.
		pb.buttonLayerMask = 1 << ButtonLayer;
		pb.background_Material = new Material { name = "background" };
		pb.background_Texture_Blue = Texture("blue");
		pb.background_Texture_Dark = Texture("dark");
		pb.background_Texture_Grey = Texture("grey");
		pb.background_Texture_Yellow = Texture("yellow");
		cameraScript.player = player.transform;
		cameraScript.followOffSet = 13.5f;
		cameraScript.cameraAnimation = intro;
		cameraScript.currentScore = score.transform;

		// the avatar carousel
		GameObject world = Obj("WorldToRotate");
		GameObject allWorld = Obj("AllWorld", world.transform);
		GameObject carousel = Obj("AvatarController");
		Anim(carousel, "world turn left", 0.5f, (0.5f, "RotateWorldFinish"));
		Anim(carousel, "world turn right", 0.5f, (0.5f, "RotateWorldFinish"));
		carousel.AddComponent<AudioSource>();
		AvatarController ac = carousel.AddComponent<AvatarController>();
		ac.characterParent = characterParent;
		ac.worldToRotate = world.transform;
		ac.allWorldObject = allWorld.transform;
		ac.allAvatar = new List<GameObject>(avatars);
		ac.allAvatarPosition = new List<Transform>();
		// The loop runs to Count inclusive, so there is one more slot than there are avatars:
		// three avatars give Slot 0 to Slot 3.
		for (int i = 0; i <= avatars.Count; i++) ac.allAvatarPosition.Add(Obj("Slot " + i, allWorld.transform).transform);
		ac.tressureBoxPrefab = treasureBox;
		ac.tressureBox_Explode = Clip("treasure explode");
		// The carousel's own AudioSource, added above, is the one that plays the idle sounds.
		ac.idleSoundAudio = carousel.audio;
		ac.button_Avatar = AvatarButton("Avatar_Button", ui.transform, -5, -15);
		ac.button_Avatar.AddComponent<AvatarButtonController>();
		ac.button_Left = AvatarButton("Avatar_Button_Left", ui.transform, 3.3f, -13);
		ac.button_Right = AvatarButton("Avatar_Button_Right", ui.transform, -3.3f, -13);
		ac.button_Done = AvatarButton("Avatar_Button_Done", ui.transform, 0, -17);
		// The buy button starts inactive at the same place as Done, (0, -17), with its normal and
		// grey sprites as children.
		ac.button_Buy = Inactive(AvatarButton("Avatar_Button_Buy", ui.transform, 0, -17));
		ac.button_Buy_Normal = Sprite("Buy_Normal", ac.button_Buy.transform);
		ac.button_Buy_Grey = Sprite("Buy_Grey", ac.button_Buy.transform);
		ac.topRight_IngameCoin = Sprite("TopRight_Coin", ui.transform, 4, 10);
		ac.topRight_IngameCoin_Text = Text("TopRight_Coin_Text", ac.topRight_IngameCoin.transform, 0, 0);
		ac.instrution_Image = Sprite("Instruction", ui.transform, 0, -5);
		ac.camera_Animation = zoom;
		// These are the normal sprites' own materials, so a texture put on one changes only that
		// button.
		ac.button_Left_Material = ac.button_Left.GetComponent<PressButtonController>().button_Normal.renderer.material;
		ac.button_Right_Material = ac.button_Right.GetComponent<PressButtonController>().button_Normal.renderer.material;
		ac.left_Texture_Normal = Texture("left");
		ac.right_Texture_Normal = Texture("right");
		ac.left_Texture_Grey = Texture("left grey");
		ac.right_Texture_Grey = Texture("right grey");
		pb.avatar_Button = ac.button_Avatar;

		// ten obstacles with four branches a side
		for (int i = 0; i < 10; i++)
		{
			// Obstacles start at y -100, below the view; each one gets four branch pairs.
			GameObject ob = Obj("Obstacle " + i, null, 0, -100);
			SpawningObstacles so = ob.AddComponent<SpawningObstacles>();
			so.audio_Source = ob.AddComponent<AudioSource>();
			so.playerPos = player.transform;
			so.pivot = Obj("Pivot", ob.transform).transform;
			GameObject picture = Sprite("Picture", so.pivot, 0, 4);
			so.playerImage = picture.transform;
			so.animation_Image = Anim(picture, "Idle", 1f);
			Anim(picture, "Take 001", 1f);
			Anim(picture, "Take 0010", 1f);
			so.branchLeftParent = Obj("BranchLeft", ob.transform, 16).transform;
			so.branchRightParent = Obj("BranchRight", ob.transform, -16).transform;
			so.branchLeft = new List<GameObject>();
			so.branchRight = new List<GameObject>();
			so.chickenPos_Left = new List<Transform>();
			so.chickenPos_Right = new List<Transform>();
			for (int k = 0; k < 4; k++)
			{
				// Branch heights are -4.5, -1.5, 1.5 and 4.5; each landing point sits 1.5 above
				// its branch and 7 units toward x 0 from its branch parent at x 16 or -16, so at x
				// 9 or -9.
				float y = -4.5f + 3 * k;
				foreach (bool left in new[] { true, false })
				{
					Transform side = left ? so.branchLeftParent : so.branchRightParent;
					GameObject branch = Sprite("Branch " + k, side, 0, y);
					branch.tag = "Obstacle";
					Box(branch, 18, 1.5f, 4);
					(left ? so.branchLeft : so.branchRight).Add(branch);
					(left ? so.chickenPos_Left : so.chickenPos_Right).Add(Obj("ChickenPos " + k, side, left ? -7 : 7, y + 1.5f).transform);
				}
			}
			so.defaultCow = defaultCow;
			so.defaultChicken = defaultChicken;
			so.characterPrefab = avatars[0];
		}

		// scenery
		GameObject cloudSpawner = Obj("Clouds");
		SpawningClouds sc = cloudSpawner.AddComponent<SpawningClouds>();
		// The three cloud prefabs come from Prefabs' list; the checker sits 40 up and 50 ahead of
		// the camera and moves with it.
		sc.cloudPrefab_1 = clouds[0];
		sc.cloudPrefab_2 = clouds[1];
		sc.cloudPrefab_3 = clouds[2];
		sc.cloudDistance = 60;
		sc.distanceChecker = Obj("CloudChecker", cam.transform, 0, 40, 50).transform;
		BlurBranchSpawner bb = Obj("BlurBranches").AddComponent<BlurBranchSpawner>();
		bb.branchPrefab_1 = blurBranches[0];
		bb.branchPrefab_2 = blurBranches[1];
		bb.branchPrefab_3 = blurBranches[2];
		bb.branchPrefab_4 = blurBranches[3];
		bb.branchDistance = 30;
		bb.distanceChecker = Obj("BranchChecker", cam.transform, 0, 30, 50).transform;
		// Two trees at x -10 and 10, each with a leaf child; their Take 001 clips loop and play on
		// their own.
		for (int i = 0; i < 2; i++)
		{
			GameObject tree = Sprite("Tree " + i, null, i == 0 ? -10 : 10, -5, 20);
			tree.AddComponent<Animation>().AddClip("Take 001", 4f, true);
			tree.animation.playAutomatically = true;
			tree.AddComponent<RandomTreeAnimationTime>();
			GameObject leaf = Sprite("Leaf " + i, tree.transform, 0, 3);
			leaf.AddComponent<Animation>().AddClip("Take 001", 3f, true);
			leaf.animation.playAutomatically = true;
			leaf.AddComponent<RandomLeafAnimationTime>();
		}

		// the game-over screen
		GameObject over = Inactive(Obj("GameOverUI", ui.transform, 0, 0, -1));
		over.AddComponent<AudioSource>();
		EndGameUIController end = over.AddComponent<EndGameUIController>();
		GameObject panel = Obj("UI_Panel", over.transform);
		pb.gameOver_UI = over;
		// One Animation is shared: the player starts it and the end screen holds it too; at 1 s it
		// calls AnimationFinished on the panel, whose Animation_UI points back to the end
		// controller.
		pb.gameOver_UI_Animation = Anim(panel, "show", 1f, (1f, "AnimationFinished"));
		panel.AddComponent<Animation_UI>().endGameUIController = end;
		end.animation_UI = pb.gameOver_UI_Animation;
		pb.gameOver_scoreText = Text("GameOver_Score", over.transform, 0, 8, "0");
		// The same TextMesh serves as both the player's and the end screen's best-score field.
		pb.gameOver_highScoreText = end.gameOver_highScoreText = Text("GameOver_Best", over.transform, 0, 6, "0");
		end.button_FB_Pos = Obj("FB_Pos", over.transform, 0, -4);
		end.button_FB = Button("Facebook", end.button_FB_Pos.transform, 0, 0, UILayer);
		end.animation_FB = Anim(end.button_FB, "wiggle", 0.5f);
		// Ranking starts inactive at the Facebook button's spot, (0, -4); likewise the
		// replay-sound button below shares the record button's spot, (-5, 1).
		end.button_Ranking = Inactive(Button("Ranking", over.transform, 0, -4, UILayer));
		end.button_Record = Button("Record", over.transform, -5, 1, UILayer);
		end.animation_Record = Anim(end.button_Record, "Take 001", 4f);
		end.audioRecorder = Obj("Recorder", over.transform).AddComponent<AudioRecorder>();
		end.button_PlaySound = Inactive(Button("Replay_Sound", over.transform, -5, 1, UILayer));
		end.button_Replay = Button("Replay", over.transform, 5, 1, UILayer);
		end.button_FBSkip = Inactive(Button("Facebook_Skip", over.transform, 5, -8, UILayer));
		end.recordSparkle = Obj("RecordSparkle", over.transform, -5, 1).transform;
		Anim(end.recordSparkle.gameObject, "sparkle", 0.5f);
		end.grey_Transparent = Inactive(Sprite("Grey", over.transform, 0, 0, 1));
		end.loadingAnimation = Inactive(Sprite("Loading", over.transform, 0, 0, -0.5f));
		GameObject[] dialogs = new GameObject[3];
		// Three dialogs, named Dialog 1 to Dialog 3, start inactive at the same place, each with a
		// show clip and a Take 0010 clip.
		for (int i = 0; i < 3; i++)
		{
			dialogs[i] = Inactive(Sprite("Dialog " + (i + 1), over.transform, 0, 12));
			Anim(dialogs[i], "show", 0.5f);
			Anim(dialogs[i], "Take 0010", 0.5f);
		}
		end.dialog_1 = dialogs[0];
		end.dialog_2 = dialogs[1];
		end.dialog_3 = dialogs[2];
		end.button_Pressed = pb.button_Pressed;

		// coins: the game-over drop tallies the score into saved coins
		GameObject coin = Obj("IngameCoin", ui.transform, 4, 4);
		// DropDown calls DropDownAnimationStarted at 0 s and DropDownAnimationFinished at 1 s; the
		// loop clip is added directly on the component because Anim adds only clips that do not
		// loop.
		Anim(coin, "DropDown", 1f, (0f, "DropDownAnimationStarted"), (1f, "DropDownAnimationFinished"));
		coin.animation.AddClip("loop", 0.5f, true);
		Anim(coin, "Idle", 1f);
		IngameCoinController coins = coin.AddComponent<IngameCoinController>();
		// The coin icon starts hidden; the controller reads the game-over score text and writes
		// its own coin text on the end screen.
		coins.ingame_coin_Renderer = Sprite("CoinIcon", coin.transform, 0, 0, 0, false).transform;
		coins.currentScore_TextMesh = pb.gameOver_scoreText;
		coins.currentScore_Object = pb.gameOver_scoreText.gameObject;
		coins.ingameCoin_TextMesh = Text("Coin_Text", over.transform, 4, 4);
		pb.ingame_coin_Animation = coin.animation;

		Obj("PushNotification").AddComponent<PushNotification>();
	}

	// ---- scene 1: the leaderboard
	static void Leaderboard()
	{
		// Scene 1's camera starts at y -20; the two checkers move with it, 40 above and 44 below.
		GameObject cam = Obj("Main Camera", null, 0, -20, -50);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<ScrollCameraScript>();
		Transform top = Obj("TopChecker", cam.transform, 0, 40, 50).transform;
		Transform btm = Obj("BottomChecker", cam.transform, 0, -44, 50).transform;
		var normal = new Material { name = "base normal" };
		var highlight = new Material { name = "base highlight" };
		Texture2D empty = Texture("empty");
		// Fourteen rows start at y -200, each told its place in the list and given its own picture
		// material, so the rows can show different pictures.
		for (int i = 0; i < 14; i++)
		{
			GameObject row = Obj("Row " + i, null, 0, -200);
			LeaderboardController lc = row.AddComponent<LeaderboardController>();
			lc.startingPosInList = i;
			lc.distanceChecker_Top = top;
			lc.distanceChecker_Btm = btm;
			lc.playerPictureMat = new Material { name = "picture " + i };
			lc.emptyTexture = empty;
			lc.baseBar = Sprite("Bar", row.transform, 0, 0, 1).transform;
			lc.base_Normal = normal;
			lc.base_HighLight = highlight;
			// These texts are named but not wired to the controller.
			Text("Rank_Text", row.transform, -10, 0);
			Text("Name_Text", row.transform, -4, 0);
			Text("Score_Text", row.transform, 4, 0);
			lc.play_Icon = Sprite("Play_Icon", row.transform, 9, 0, 0, false).transform;
			lc.speaker_Icon = Sprite("Speaker_Icon", row.transform, 9, 0).transform;
			// The speaker's tap area is a separate 3 by 3 box on a child of its own.
			Box(Obj("Voice_Collision", row.transform, 9, 0), 3, 3);
		}
		GameObject ui = Obj("LeaderboardUI");
		ui.AddComponent<AudioSource>();
		LeaderboardVoiceController lv = ui.AddComponent<LeaderboardVoiceController>();
		// The back button group hangs from the camera, so it stays on screen while the camera
		// scrolls.
		GameObject backParent = Obj("BackParent", cam.transform, -11, 20.5f, 10);
		lv.backButtonParent = backParent.transform;
		lv.backButtonAnimation = Anim(backParent, "bounce", 0.5f);
		GameObject back = Sprite("back", backParent.transform);
		Box(back, 3, 3);
		lv.backButton = back.transform;
		lv.backButtonPressed = Sprite("back_pressed", backParent.transform, 0, 0, 0, false).transform;
		lv.logoutButton = Sprite("logout", cam.transform, 9, 20, 10);
		Box(lv.logoutButton, 4, 2);
		lv.logoutButtonAnimation = Anim(lv.logoutButton, "bounce", 0.5f);
		lv.loadingIcon = Inactive(Sprite("Loading", cam.transform, 0, 0, 9));
		TextMesh best = Text("Best_Score", cam.transform, 0, 17);
		// The best-score component gets the TextMesh on its own object.
		best.gameObject.AddComponent<LeaderboardSetScore>().score = best;
	}

	// ---- the small tool scenes the other scripts were made for
	static void FacebookPanel()
	{
		// One object for each tool component.
		Obj("FacebookPanel").AddComponent<MyFacebookManager>();
		Obj("WallPost").AddComponent<WallPostButton>();
	}

	static void Json()
	{
		Obj("JsonReader").AddComponent<JsonReader>();
		Obj("ReadLeaderboard").AddComponent<ReadLeaderboardButton>();
	}

	static void Stream()
	{
		GameObject go = Obj("AudioStreaming");
		go.AddComponent<AudioSource>();
		AudioStreaming s = go.AddComponent<AudioStreaming>();
		s.voiceURL = "http://203.0.113.10/Brivotro/Submission/AudioRetrieval.ashx";
		s.textStyle = new GUIStyle();
	}

	static void VoiceFile()
	{
		GameObject go = Obj("VoiceFile");
		go.AddComponent<AudioSource>();
		go.AddComponent<GetVoiceFile>();
		go.AddComponent<UploadAudioToServer>();
	}
}

// Host-side buttons for the two public methods that no script calls: the wall post of the saved best
// score, and ReadThis on the leaderboard's JSON text from the stand-in server.
public class WallPostButton : MonoBehaviour
{
	void OnGUI()
	{
		// PlayerPrefs.GetInt gives 0 when player_score was never saved, so the post then carries a
		// score of 0.
		if (GUI.Button(new Rect(10, 420, 200, 50), "Post score to wall")) GameFacebook.instance.PostScoreToWall(PlayerPrefs.GetInt("player_score"));
	}
}

public class ReadLeaderboardButton : MonoBehaviour
{
	void OnGUI()
	{
		if (GUI.Button(new Rect(10, 10, 200, 50), "Read leaderboard")) StartCoroutine(Read());
	}

	System.Collections.IEnumerator Read()
	{
		WWW www = new WWW("http://graph.facebook.com/YOUR_FACEBOOK_APP_ID/scores");
		// The coroutine resumes once the request has finished and then hands the response text to
		// the reader.
		yield return www;
		JsonReader.instance.ReadThis(www.text);
	}
}
