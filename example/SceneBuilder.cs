// Builds in code what the game's Unity scene file holds: the systems, the UI root with every
// screen, the prefabs, the inspector's fields and the buttons' wiring.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UI;
using UI.Controllers;
using UI.Controllers.LoginInformation;
using UI.ElementControllers;
using TelleTor.GameServer;

public static class SceneBuilder
{
	/// <summary>
	/// Fill and Make only reflect over types from this assembly, so walking up the base types stops
	/// at the first Unity or library base class, and only the game's own components get their
	/// fields filled.
	/// </summary>
	static readonly Assembly game = typeof(UIController).Assembly;

	// What the scene's labels say before the code sets them, by object name (a button's text by
	// the button's name); a UIWidget field named here is a label.
	static readonly Dictionary<string, string> texts = new Dictionary<string, string>
	{
		{ "homeButton", "Home" }, { "settingsButton", "Settings" },
		{ "welcomeText", "Welcome! Tap New Game to challenge another player." },
		{ "createAccountText", "Creating your account..." }, { "newgameButton", "New Game" },
		{ "btnRandomOpponent", "Random opponent" }, { "btnFindOpponent", "Find by user name" },
		{ "btnFacebookOpponent", "Facebook friends" }, { "btnStartGame", "Start" },
		{ "labelForMessage", "Type the user name of your opponent" }, { "buttonFind", "Find" }, { "buttonRetry", "Retry" },
		{ "lblConnect", "Connect with Facebook to play your friends" }, { "btnFindByUserName", "Find by user name instead" },
		{ "lblInvite", "Invite friends: search by name" },
		{ "btnPlayGame", "Play" }, { "btnDeleteGame", "Delete" },
		{ "label_right", "Right!" }, { "label_wrong", "Wrong!" }, { "label_timeout", "Time is up!" },
		{ "btnChangePassword", "Change password" }, { "btnLogoutFacebook", "Log out" },
		{ "btnPersonalize", "Personalize" }, { "btnConnectWithFacebook", "Connect with Facebook" },
		{ "btnLoginAsAnotherUser", "Sign in as another user" },
		{ "btnSaveNameAndPassword", "Save user name and password" }, { "btnPersonalizeWithFacebook", "Connect with Facebook" },
		{ "btnSignin", "Sign in" }, { "btnSigninWithFacebook", "Sign in with Facebook" },
		{ "lblWinner", "You won!" }, { "btnContinue", "Continue" }, { "mark", "Working..." },
	};

	/// <summary>
	/// Holder set in Build before BuildUI runs; AlertPrefab, MatchRow, RoundRow and FriendPrefabs
	/// all parent their prefabs under it, so calling BuildUI alone would leave them at the scene
	/// root.
	/// </summary>
	static Transform prefabs;

	/// <summary>
	/// Order matters: systems, then background and ball, then the prefab holder, then the UI that
	/// uses all three.
	/// </summary>
	public static void Build()
	{
		// The systems come first: the UI's Awake and Start reach them.
		Type[] systems = { typeof(WorkerAction), typeof(GameServerAPI), typeof(FacebookWrapper), typeof(PushNotifications),
			typeof(FlurryPlayer), typeof(GameSounds), typeof(QuizSystem), typeof(ChallengeSystem), typeof(TimeSoccerQuizData),
			typeof(OptimizedModeSettings), typeof(BlurryBackground) };
		// Each system gets its own root object named after its type; only WorkerAction's object is
		// named "Worker".
		foreach (Type t in systems)
		{
			Fill(Obj(t == typeof(WorkerAction) ? "Worker" : t.Name, null).AddComponent(t));
		}
		// The scene's value: profile pictures come from the game server's own picture folder.
		UnityEngine.Object.FindObjectOfType<GameServerAPI>().ImageProfilePicturesRoot = "http://localhost:8080/pictures/shizzle/profile/{0}.png";

		// Background is created and filled before the ball, because the ball is parented under
		// background.sceneRoot, which Fill creates.
		Background background = New<Background>(null, "Background");
		background.curAnim = background.gameObject.AddComponent<UIAnimation>();	// Background defines and steps it
		// Fill makes bgCamera, bgCameraPos2, bgCameraPos3 and the other empty fields as children
		// named after them.
		Fill(background);
		background.bgCamera.gameObject.AddComponent<CameraHelper>();
		// The two extra camera positions are placed along one diagonal, the third twice as far as
		// the second: (0.4, 0.2) and (0.8, 0.4).
		background.bgCameraPos2.transform.localPosition = new Vector3(0.4f, 0.2f, 0f);
		background.bgCameraPos3.transform.localPosition = new Vector3(0.8f, 0.4f, 0f);

		// The ball, filmed by the background cameras.
		Brazuka ball = New<Brazuka>(background.sceneRoot.transform, "Brazuka");
		// With two keys Anim puts them at t 0 and 1, so "arrive" rises from y -600 to 0 while
		// turning 0 to 360 degrees over 0.6 s; "spin" only turns, since move is false; "hide"
		// drops back to -600.
		ball.brazukaArrivesAnimation = Anim(ball.gameObject, "arrive", 0.6f, Place(-600f, 0f, true), Place(0f, 360f, true));
		ball.spinAnimation = Anim(ball.gameObject, "spin", 0.5f, Place(0f, 0f, false), Place(0f, 360f, false));
		ball.hideAnimation = Anim(ball.gameObject, "hide", 0.5f, Place(0f, 0f, true), Place(-600f, 0f, true));

		// Prefab assets: under a holder that stays off, each itself active so that its clones are.
		prefabs = Obj("Prefabs", null).transform;
		// Because the holder is inactive, the prefabs under it are inactive in the hierarchy, so
		// their Awake and Update do not run until they are cloned.
		prefabs.gameObject.SetActive(false);

		BuildUI();
	}

	/// <summary>
	/// Each screen is an object under "UI Root" with a UIPanel and its controller. Its ui field is
	/// set as it is built, and Fill(ui) comes last, so only fields still empty get new children.
	/// </summary>
	static void BuildUI()
	{
		GameObject rootObject = Obj("UI Root", null);
		UIController ui = rootObject.AddComponent<UIController>();
		Transform root = rootObject.transform;

		// Buttons runs before Fill(bar), so homeButton and settingsButton are created and wired
		// here and Fill leaves them alone.
		NavigationBar bar = WithPanel<NavigationBar>(root, "NavigationBar");
		Buttons(bar, "homeButton:LeftButtonClicked", "settingsButton:RightButtonClicked");
		// The logo is set beforehand because Fill would otherwise make a UISprite whose spriteName
		// is the field name, "logo", not "Logo".
		UISprite logo = New<UISprite>(bar.transform, "logo");
		logo.spriteName = "Logo";
		bar.logo = logo;
		Fill(bar);
		// These fields exist only after Fill(bar) above; hiding them earlier would hit nulls.
		foreach (Component part in new Component[] { bar.homeButton, bar.caption, bar.altCaptionLine1, bar.altCaptionLine2 })
		{
			part.gameObject.SetActive(false);	// as on the home screen, the first one shown
		}
		ui.navigationBar = bar.gameObject;

		// Home: the challenge list hangs on the drag object, whose pull-down refreshes it.
		HomeScreenController home = WithPanel<HomeScreenController>(root, "HomeScreen");
		ui.mainScreen = home;
		// The drag object needs a collider for NGUI to send it the drag; when the drag ends,
		// home.OnScrollViewDraggedDownForUpdate is called by name.
		home.dragObject = Obj("dragObject", home.transform).transform;
		home.dragObject.gameObject.AddComponent<BoxCollider>();
		home.dragObject.gameObject.AddComponent<UIEventTrigger>().onDragEnd.Add(new EventDelegate(home, "OnScrollViewDraggedDownForUpdate"));
		// The list is a child of the drag object, so it moves with the pull-down.
		MatchListController list = New<MatchListController>(home.dragObject, "matchListController");
		home.matchListController = list;
		// The three match prefabs differ only in name and state text, e.g. a waiting match row
		// shows "Their turn".
		list.activeMatchPrefab = MatchRow("ActiveMatch", "Your turn");
		list.waitingMatchPrefab = MatchRow("WaitingMatch", "Their turn");
		list.completedMatchPrefab = MatchRow("CompletedMatch", "Finished");
		Fill(list);
		// Fill has already made newgameButton with its "New Game" label from the texts table, so
		// Buttons below only wires it.
		Fill(home);
		Buttons(home, "newgameButton:OnNewGameClicked");

		NewGameScreenController newGame = WithPanel<NewGameScreenController>(root, "NewGameScreen");
		ui.newGameScreen = newGame;
		// NewGameScreen is never filled; Buttons makes these buttons as children. A name the
		// controller has no field for still gets a working button, but it is not stored.
		Buttons(newGame, "btnRandomOpponent:GotoRandomOpponnentScreen", "btnFindOpponent:GotoFindOpponentScreen",
			"btnFacebookOpponent:GotoFacebookOpponentScreen");

		OppponentRandomScreenController random = WithPanel<OppponentRandomScreenController>(root, "RandomOpponentScreen");
		ui.opponentRandomScreen = random;
		Fill(random);
		// btnStartGame was made by Fill just above; it is not passed to Buttons, so it has no
		// onClick delegate.
		random.btnStartGame.gameObject.AddComponent<NGUIButtonEventRouter>();	// gets NGUI's OnClick itself

		OpponentFindPlayerScreenController find = WithPanel<OpponentFindPlayerScreenController>(root, "FindOpponentScreen");
		ui.opponentFindPlayerScreen = find;
		Fill(find);
		find.buttonRetry.gameObject.AddComponent<NGUIButtonEventRouter>();
		// buttonFind and btnStartGame already exist from Fill and are only wired here.
		Buttons(find, "buttonFind:FindButtonClicked", "btnStartGame:StartGameClicked");
		// Nest reads public fields by name and needs each one set, so it must follow Fill. Moving
		// the parts under a dialog object lets the dialog show or hide them together.
		Nest(find, "findDialog", "labelForMessage", "labelForInput", "buttonFind");
		Nest(find, "loadingDialog", "labelStatus", "loadingDialogIndicator", "labelFoundId", "btnStartGame", "buttonRetry", "loadingDialogIndicator2");

		// One set of friend prefabs is shared by the Facebook screen and the search screen.
		GameObject[] friendPrefabs = FriendPrefabs();
		OpponentFacebookScreenController facebook = WithPanel<OpponentFacebookScreenController>(root, "FacebookOpponentScreen");
		ui.opponentFacebookScreen = facebook;
		// Set before Fill, since Fill would turn these empty GameObject fields into plain empty
		// children.
		SetFriendPrefabs(facebook, friendPrefabs);
		Fill(facebook);
		Nest(facebook, "loadingContainer", "loadingIndicator");

		SearchOtherFriendsController search = WithPanel<SearchOtherFriendsController>(root, "SearchOtherFriendsScreen");
		ui.searchOtherFriendsController = search;
		// The input and its search element share one object; typing calls DoChanged and submitting
		// calls DoSubmit on the element. Fill skips any field named searchFieldObject.
		search.searchInput = Input(search.transform, "searchInput");
		search.searchElement = search.searchInput.gameObject.AddComponent<FacebookFriendSearchElement>();
		search.searchElement.input_SearchField = search.searchInput;
		search.searchInput.onChange.Add(new EventDelegate(search.searchElement, "DoChanged"));
		search.searchInput.onSubmit.Add(new EventDelegate(search.searchElement, "DoSubmit"));
		SetFriendPrefabs(search, friendPrefabs);
		Fill(search);

		ConnectWithFacebookScreen connect = WithPanel<ConnectWithFacebookScreen>(root, "ConnectWithFacebookScreen");
		ui.connectWithFacebookScreen = connect;
		Label(connect.transform, "lblConnect");
		Buttons(connect, "btnFindByUserName:GotoFindOpponentScreen");
		connect.gameObject.SetActive(false);	// UIController's Awake leaves it as the scene has it: off

		GameInfoScreenController info = WithPanel<GameInfoScreenController>(root, "GameInfoScreen");
		ui.gameInfoScreen = info;
		// areaWithScore is made before Fill so the Nest below can move the players' names,
		// pictures and score under it.
		info.areaWithScore = Obj("areaWithScore", info.transform);
		info.roundInfoPrefab = RoundRow();
		Fill(info);
		Nest(info, "areaWithScore", "player1Name", "player1Picture", "player2Name", "player2Picture", "lblScore");
		Buttons(info, "btnPlayGame:StartGameClicked", "btnDeleteGame:DeleteGameClicked");

		ui.showCategoryView = WithPanel<ShowCategoryScreenController>(root, "ShowCategoryScreen");
		ui.gameScreen = BuildGameScreen(root);

		LoginInformationController login = WithPanel<LoginInformationController>(root, "LoginInformationScreen");
		ui.loginInformationScreen = login;
		Fill(login);
		// soundsButtonLabel is made by Fill(login) just above; MakeButton moves it under the new
		// btnSounds button as the button's text.
		Wire(Button(login.transform, "btnSounds", login.soundsButtonLabel), login, "ToggleSoundsClicked");
		// The options, change-password, personalize and sign-in sub-panels are children of the
		// login screen, each with its own UIPanel.
		login.optionsbuttonsController = WithPanel<UserOptionsButtonsController>(login.transform, "UserOptions");
		Buttons(login.optionsbuttonsController, "btnChangePassword:btnChangePasswordClicked", "btnLogoutFacebook:btnLogoutFacebookClicked",
			"btnPersonalize:btnPersonalizeClicked", "btnConnectWithFacebook:btnConnectWithFacebookClicked",
			"btnLoginAsAnotherUser:btnLoginAsAnotherUserClicked");
		login.changePasswordController = WithPanel<ChangePasswordController>(login.transform, "ChangePassword");
		Fill(login.changePasswordController);
		Buttons(login.changePasswordController, "btnChangePassword:btnChangePasswordClicked");
		login.personalizeController = WithPanel<PersonalizeController>(login.transform, "Personalize");
		Fill(login.personalizeController);
		Buttons(login.personalizeController, "btnSaveNameAndPassword:NewUser_ChangeUserNameAndPassword_Clicked",
			"btnPersonalizeWithFacebook:NewUser_ConnectWithFacebook_Clicked");
		login.signinAsAnotherUserController = WithPanel<SigninAsAnotherUserController>(login.transform, "SigninAsAnotherUser");
		Fill(login.signinAsAnotherUserController);
		Buttons(login.signinAsAnotherUserController, "btnSignin:btnSigninClicked", "btnSigninWithFacebook:btnSigninWithFacebookClicked");

		ui.blankScreen = WithPanel<BlankScreen>(root, "BlankScreen");

		FinalScoreScreen finalScore = WithPanel<FinalScoreScreen>(root, "FinalScoreScreen");
		ui.finalScoreScreen = finalScore;
		Label(finalScore.transform, "lblWinner");
		Fill(finalScore);
		Buttons(finalScore, "btnContinue:OnDismissButtonClicked");

		// Alerts are created under the modal root; its children start hidden.
		ui.modalController = New<ModalScreenController>(root, "Modal");
		// findUserAlert is an empty object under the modal root; genericAlert is the inactive
		// prefab, not a child of the modal.
		ui.findUserAlert = Obj("findUserAlert", ui.modalController.transform);
		ui.genericAlert = AlertPrefab();

		Fill(New<Working>(root, "Working"));
		ui.workingOverlay = WithPanel<WorkingOverlay>(root, "WorkingOverlay");
		Fill(ui.workingOverlay);
		// Every field already assigned above is kept; only the rest, such as testKeyboardPanel,
		// become new children here.
		Fill(ui);
		ui.testKeyboardPanel.gameObject.AddComponent<UISprite>().spriteName = "Keyboard";
	}

	/// <summary>
	/// Builds the game screen and its answer overlay, then returns the screen for ui.gameScreen.
	/// </summary>
	static GameScreenController BuildGameScreen(Transform root)
	{
		GameScreenController screen = WithPanel<GameScreenController>(root, "GameScreen");
		screen.hintLabel = Label(screen.transform, "hintLabel");
		screen.questionTimerBar = New<UIProgressBar>(screen.transform, "questionTimerBar");

		// The four answer buttons sit on the panel that slides in with them.
		PanelWithAnswers answers = New<UIWidget>(screen.transform, "PanelWithAnswers").gameObject.AddComponent<PanelWithAnswers>();
		// i runs 1 to 4, so button2 fills screen.button2 and screen.answer2Label and calls
		// OnButton2Clicked. Set needs each of these public fields to exist.
		for (int i = 1; i <= 4; i++)
		{
			UIButton button = Button(answers.transform, "button" + i);
			AnswerButton answer = button.gameObject.AddComponent<AnswerButton>();
			// The answer button and the screen's answerNLabel field share the button's own label.
			answer.label = button.buttonLabel;
			answer.fontColor = Color.black;
			Fill(answer);
			Set(screen, "button" + i, button);
			Set(screen, "answer" + i + "Label", button.buttonLabel);
			Wire(button, screen, "OnButton" + i + "Clicked");
		}
		answers.showAnimation = Anim(answers.gameObject, "show", 0.4f, Fade(0f), Fade(1f));
		answers.hideAnimation = Anim(answers.gameObject, "hide", 0.4f, Fade(1f), Fade(0f));
		// Filled after the loop, so the four buttons and labels set by reflection are kept.
		Fill(screen);
		Nest(screen, "feedbackPanel", "feedbackLabel");

		// The question and the right / wrong / time-out banners over the answers.
		AnswerOverlay overlay = New<AnswerOverlay>(screen.transform, "AnswerOverlay");
		Fill(overlay);
		Nest(overlay, "background", "labelForHint");
		Nest(overlay, "background_right", "label_right");
		Nest(overlay, "background_wrong", "label_wrong");
		Nest(overlay, "background_timeout", "label_timeout");
		overlay.showAnimation = Anim(overlay.gameObject, "show", 0.3f, Fade(0f), Fade(1f));
		overlay.hideAnimation = Anim(overlay.gameObject, "hide", 0.3f, Fade(1f), Fade(0f));
		overlay.waiting = Anim(overlay.gameObject, "waiting", 1f);	// the code defines it each time
		// Show and hide are defined on the overlay's object but point at the question background,
		// so only that background fades.
		overlay.showAnimation.target = overlay.background.gameObject;
		overlay.hideAnimation.target = overlay.background.gameObject;
		// All banners start hidden, the question background included, until the code shows one.
		foreach (UIWidget w in new UIWidget[] { overlay.background, overlay.background_right, overlay.background_wrong, overlay.background_timeout })
		{
			w.gameObject.SetActive(false);
		}
		return screen;
	}

	// Prefabs

	static GameObject AlertPrefab()
	{
		// The alert prefab lives under the inactive holder, and its UIAnimationControl steps the
		// Show and Hide animations defined on it.
		GameObject go = Obj("GenericAlert", prefabs);
		go.AddComponent<UIWidget>();	// the whole alert fades in and out with it
		GenericAlert alert = go.AddComponent<GenericAlert>();
		Anim(go, "Show", 0.3f, Fade(0f), Fade(1f));
		Anim(go, "Hide", 0.3f, Fade(1f), Fade(0f));
		alert.animations = go.GetComponent<UIAnimationControl>();
		alert.modalBackground = New<UIWidget>(go.transform, "modalBackground");
		// The dim backdrop fades only to alpha 0.6, not to fully opaque.
		alert.bgfadeIn = Anim(alert.modalBackground.gameObject, "bgfadeIn", 0.3f, Fade(0f), Fade(0.6f));
		alert.bgfadeOut = Anim(alert.modalBackground.gameObject, "bgfadeOut", 0.3f, Fade(0.6f), Fade(0f));
		Fill(alert);
		// buttonLabel and button2 come from Fill(alert) just above, so these wirings depend on
		// that call.
		Wire(Button(go.transform, "button", alert.buttonLabel), alert, "OnDismissButtonClicked");
		Wire(alert.button2, alert, "OnButton2Clicked");
		return go;
	}

	static GameObject MatchRow(string name, string state)
	{
		// The row object is itself the button: its click runs GotoGameInfo on the row's
		// MatchListElement.
		GameObject row = Obj(name, prefabs);
		// Each list prefab carries its row height for the list's layout: 100 here, 150 for a
		// friend and 60 for a title.
		row.AddComponent<ListItemDef>().height = 100f;
		MatchListElement element = row.AddComponent<MatchListElement>();
		Fill(element);
		Label(row.transform, "state", state);
		Wire(MakeButton(row, element.lblOpponent), element, "GotoGameInfo");
		return row;
	}

	static GameObject RoundRow()
	{
		GameObject row = Obj("RoundInfo", prefabs);
		row.AddComponent<UISprite>().spriteName = "RoundBackground";
		Fill(row.AddComponent<GameInfoRoundElement>());
		return row;
	}

	// The friend row, the title row and the title row with the search.
	static GameObject[] FriendPrefabs()
	{
		GameObject friend = Obj("FacebookFriend", prefabs);
		friend.AddComponent<ListItemDef>().height = 150f;
		FacebookFriendElement element = friend.AddComponent<FacebookFriendElement>();
		Fill(element);
		Fill(friend.AddComponent<SearchOpponentListItem>());
		Wire(MakeButton(friend, element.name), element, "FriendClicked");

		GameObject title = Obj("FriendTitle", prefabs);
		title.AddComponent<ListItemDef>().height = 60f;
		// The title label starts empty because "title" has no entry in the texts table.
		Label(title.transform, "title");

		GameObject search = Obj("FriendSearch", prefabs);
		search.AddComponent<ListItemDef>().height = 100f;
		// This row is made clickable but gets no onClick delegate here.
		search.AddComponent<NGUIButtonEventRouter>();	// gets NGUI's OnClick itself
		MakeButton(search, Label(search.transform, "lblInvite"));
		Fill(search.AddComponent<FacebookFriendSearchElement>());
		// SetFriendPrefabs reads this order: friend at 0, title at 1, search at 2.
		return new GameObject[] { friend, title, search };
	}

	static void SetFriendPrefabs(Component screen, GameObject[] friendPrefabs)
	{
		Set(screen, "prefabFacebookFriend", friendPrefabs[0]);
		Set(screen, "prefabFriendTitle", friendPrefabs[1]);
		Set(screen, "prefabFriendTitleWSearch", friendPrefabs[2]);
	}

	// Inspector fields

	// Sets each empty inspector field (public or [SerializeField]) of the game's component as the
	// scene would: widgets, transforms and objects as new children named after the field, lists
	// empty, assets new.
	static void Fill(Component c)
	{
		// DeclaredOnly visits each class's own fields once per level, private [SerializeField]
		// fields of base classes included.
		for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Only fields still null are set, so anything assigned before Fill is kept. A
				// value-type field boxes to a non-null value, so numbers and booleans keep their
				// defaults, and readonly fields are skipped.
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)) && !f.IsInitOnly
					&& f.GetValue(c) == null && f.Name != "searchFieldObject")
				{
					f.SetValue(c, Make(f.FieldType, f.Name, c));
				}
			}
		}
	}

	/// <summary>
	/// Checks run in order: GameObject, Texture2D, AudioClip and List come first, since Makes
	/// rejects all of them; any other type Makes turns down yields null.
	/// </summary>
	static object Make(Type type, string name, Component owner)
	{
		Transform parent = owner.transform;
		if (type == typeof(GameObject)) return Obj(name, parent);
		if (type == typeof(Texture2D)) return new Texture2D(8, 8) { name = name };
		if (type == typeof(AudioClip)) return new AudioClip { name = name };
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
		// An array of makeable components gets three elements named after the field plus an index,
		// e.g. a field "star" gets children star0, star1 and star2.
		if (type.IsArray && Makes(type.GetElementType(), owner))
		{
			Array a = Array.CreateInstance(type.GetElementType(), 3);
			for (int i = 0; i < a.Length; i++) a.SetValue(Make(type.GetElementType(), name + i, owner), i);
			return a;
		}
		if (!Makes(type, owner)) return null;
		if (type == typeof(Transform)) return Obj(name, parent).transform;
		if (type == typeof(UIButton)) return Button(parent, name);
		if (type == typeof(UIInput)) return Input(parent, name);
		// A plain UIWidget becomes a label only when its name has preset text; any other widget is
		// added as an empty component.
		if (type == typeof(UILabel) || (type == typeof(UIWidget) && texts.ContainsKey(name))) return Label(parent, name);
		Component made = Obj(name, parent).AddComponent(type);
		if (made is UISprite) ((UISprite)made).spriteName = name;
		// A loading indicator gets a spinner sprite and starts hidden.
		if (made is LoadingIndicator)
		{
			made.gameObject.AddComponent<UISprite>().spriteName = "LoadingSpinner";
			made.gameObject.SetActive(false);	// spinners are off until shown
		}
		// Game components made here are filled in turn. Makes rejects the owner's own type, so a
		// field of that type does not start an endless chain.
		if (type.Assembly == game) Fill(made);
		return made;
	}

	// Component types a field gets a new child for; screens, systems and animations are set apart.
	static bool Makes(Type t, Component owner)
	{
		// Fields of these kinds stay null for the builder to set, e.g. a field typed
		// HomeScreenController or UIAnimation is left empty.
		return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != owner.GetType() && t != typeof(UIController)
			&& !typeof(BaseController).IsAssignableFrom(t) && !typeof(UIAnimation).IsAssignableFrom(t) && t != typeof(UIAnimationControl);
	}

	// Objects and widgets

	static GameObject Obj(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		// With no parent the object sits at the scene root.
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	static T New<T>(Transform parent, string name) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	static T WithPanel<T>(Transform parent, string name) where T : Component
	{
		GameObject go = Obj(name, parent);
		// The UIPanel is added before T, so it is already on the object when T is added.
		go.AddComponent<UIPanel>();
		return go.AddComponent<T>();
	}

	static UILabel Label(Transform parent, string name, string text = null)
	{
		UILabel label = New<UILabel>(parent, name);
		string preset;
		// Text comes from the argument first, then the texts table, else empty: Label(row,
		// "state", "Your turn") shows "Your turn", while Label(title, "title") shows "".
		label.text = text ?? (texts.TryGetValue(name, out preset) ? preset : "");
		return label;
	}

	// An input is a label that takes touches: the code clears the label on the input's object.
	static UIInput Input(Transform parent, string name)
	{
		// The UILabel and collider are added before the UIInput so both are already on the object
		// when it is added.
		GameObject go = Obj(name, parent);
		go.AddComponent<UILabel>();
		go.AddComponent<BoxCollider>();
		return go.AddComponent<UIInput>();
	}

	static UIButton Button(Transform parent, string name, UILabel label = null)
	{
		GameObject go = Obj(name, parent);
		// A new label is named after the button plus "Label", e.g. "buttonFind" gets a child
		// "buttonFindLabel" reading "Find".
		return MakeButton(go, label ?? Label(go.transform, name + "Label", texts.ContainsKey(name) ? texts[name] : ""));
	}

	// A collider for the touches, a sprite for its look and a label (moved under it) for its text.
	static UIButton MakeButton(GameObject go, UILabel label)
	{
		go.AddComponent<BoxCollider>();
		go.AddComponent<UISprite>();
		UIButton button = go.AddComponent<UIButton>();
		button.normalSprite = "Button";
		// A label given from elsewhere is moved under the button; with no label, buttonLabel stays
		// null.
		if (label != null) label.transform.parent = go.transform;
		button.buttonLabel = label;
		return button;
	}

	static void Wire(UIButton button, MonoBehaviour target, string method)
	{
		button.onClick.Add(new EventDelegate(target, method));
	}

	// Each spec "field:method": the target's button of that field (a new child when it has none)
	// runs target.method when clicked.
	static void Buttons(MonoBehaviour target, params string[] specs)
	{
		foreach (string spec in specs)
		{
			// "homeButton:LeftButtonClicked" splits into the field "homeButton" and the method
			// "LeftButtonClicked".
			string[] p = spec.Split(':');
			// Only public fields are found; for a name with no field the button is still made and
			// wired but not stored.
			FieldInfo f = target.GetType().GetField(p[0]);
			UIButton button = f == null ? null : (UIButton)f.GetValue(target);
			if (button == null) button = Button(target.transform, p[0]);
			if (f != null) f.SetValue(target, button);
			Wire(button, target, p[1]);
		}
	}

	static void Set(object o, string field, object value)
	{
		// The field must be public and exist on the object's type.
		o.GetType().GetField(field).SetValue(o, value);
	}

	// Moves the objects of the owner's fields under the object of its parent field.
	static void Nest(Component owner, string parent, params string[] fields)
	{
		// Each named field may hold a GameObject or a component; Tf takes the transform of either.
		Transform p = Tf(owner.GetType().GetField(parent).GetValue(owner));
		foreach (string f in fields) Tf(owner.GetType().GetField(f).GetValue(owner)).parent = p;
	}

	static Transform Tf(object o)
	{
		return o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
	}

	// Animations: keys spread evenly over the duration, stepped by the object's UIAnimationControl.

	static UIAnimation Anim(GameObject go, string name, float duration, params UIAnimationKey_Transform[] keys)
	{
		// All animations on an object share one UIAnimationControl.
		if (go.GetComponent<UIAnimationControl>() == null) go.AddComponent<UIAnimationControl>();
		UIAnimation anim = go.AddComponent<UIAnimation>();
		anim.name = name;
		anim.duration = duration;
		for (int i = 0; i < keys.Length; i++)
		{
			// Keys are spread evenly: with two keys t is 0 and 1, with three it is 0, 0.5 and 1.
			keys[i].t = i / (keys.Length - 1f);
			anim.definedKeys.Add(keys[i]);
		}
		return anim;
	}

	// The alpha of the target's widget.
	static UIAnimationKey_Transform Fade(float alpha)
	{
		// Only alpha is animated; position, rotation, scale and material color are left alone.
		return new UIAnimationKey_Transform { _alpha = alpha, alpha = true, affect_prs_transform = false, affect_a_materialcolor = false };
	}

	// The target's height and turn (its position only when move is set).
	static UIAnimationKey_Transform Place(float y, float angle, bool move)
	{
		// Rotation is about z, so the target turns in the screen plane; y moves the target only
		// when move is true.
		return new UIAnimationKey_Transform { _pos = new Vector3(0f, y, 0f), _rot = new Vector3(0f, 0f, angle), pos = move };
	}
}
