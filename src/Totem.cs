/*
 * Drives one falling game piece. It tracks the piece's grid row, its static or animated look, and
 * its group emotions. Update lowers the row whenever the body drops past a trigger height, and
 * recomputes it once more when the body comes to rest. Row changes reset selection and animation
 * groups on the field, then write the piece into the field's grid. setState chooses between the
 * static sprite and an animator state and schedules a timed return to normal. LateUpdate redirects
 * each animation frame to this piece's colour sheet, which the first Start loads into a shared
 * dictionary.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Totem : UnityEngine.MonoBehaviour {
	
	/// <summary>
	/// Negative states show a static sprite. States 0 to 3 count as animated in setState and are
	/// the keys of stateNames.
	/// </summary>
	public const int TOTEM_STATE_NORMAL = -2;
		
	public const int TOTEM_STATE_SELECTED = -1;
	
	public const int TOTEM_STATE_SLEEPING = 3;
	
	public const int TOTEM_STATE_LOOK_AROUND = 2;
	
	public const int TOTEM_STATE_COUGH = 1;
	
	public const int TOTEM_STATE_YAWN = 0;

	public Dictionary<int, string> stateNames = new Dictionary<int, string>() {
		{TOTEM_STATE_YAWN, "TotemYawn"},
		{TOTEM_STATE_COUGH, "TotemCough"},
		{TOTEM_STATE_LOOK_AROUND, "TotemLook"},
		{TOTEM_STATE_SLEEPING, "TotemSleep"}
	};
	
	public const int MIN_ANIMATED_STATE = 0;
	
	public const int MAX_ANIMATED_STATE = 3;
	
	public const int MIN_RANDOM_STATE = 0;
	
	public const int MAX_RANDOM_STATE = 3;
	
	// Координаты тотемы в игровом поле
	public int posX = -1;
	public int posY = -1;
	public int type = -1;
	
	// Маркировка на уничтожение
	public bool markedToDestroy = false;
	
	// Поле
	public GameController field = null;
	
	public Text scoreText = null;
	
	public Rigidbody2D rigid = null;

	public Sprite markedSprite = null;
	public Sprite normalSprite = null;

	// Позиции по y, к-е будут триггерами при пересчете координат
	float[] triggerPositions;
	
	/// <summary>
	/// Starts above any grid height, so the first Update with the piece below 100 runs
	/// updatePosition.
	/// </summary>
	float prevPos = 100;
	
	// Уничтожается сейчас?
	public bool destroyed = false;
	public GameObject destructionEffect;
	
	public SpriteRenderer staticRenderer;
	public SpriteRenderer animationRenderer;

	public bool moving = false;
	
	string id;
	
	public bool inLinearGroup;
	
	public Animator animator = null;
	
	public int animationState = TOTEM_STATE_NORMAL;

	public bool animated = false;

	private Coroutine restoring;
	
	/// <summary>
	/// Shared by every piece and filled once, by the first Start. Keyed by piece type 0 to 4.
	/// </summary>
	private static Dictionary<int, Sprite[]> sprites;

	public List<Totem> groupItems = new List<Totem>();

	/// <summary>
	/// Seconds left until the next group emotion. Update counts this down only while animateGroup
	/// is set.
	/// </summary>
	public float timeToGroupAnimation = 0f;
	public bool animateGroup;
	public int groupAnimationState;
	public bool animationSet = false;

	AudioSource groupAudio;
	
	AudioManager audioManager;

	bool fallingAnimation = false;

	public float px;
	public float py;

	public Vector2i initialPosition;
	
	static void loadSpriteSheet(string name, int type) {
		Sprite[] sprites_new = Resources.LoadAll<Sprite>("sprite-sheets/Animations/Totems/" + name);
		sprites.Add(type, sprites_new);
	}

	void Start() {
		id = "" + Time.realtimeSinceStartup;
		
		animationState = TOTEM_STATE_NORMAL;
		
		if (sprites == null) {
			
			sprites = new Dictionary<int, Sprite[]>();
			loadSpriteSheet("BlueTotem", 0);
			loadSpriteSheet("GreenTotem", 1);
			loadSpriteSheet("PinkTotem", 2);
			loadSpriteSheet("YellowTotem", 3);
			loadSpriteSheet("RedTotem", 4);
		}
		
		groupAudio = gameObject.GetComponent<AudioSource>();
		audioManager = AudioManager.getAudioManager();
	}
	
	void LateUpdate() {
		if (animated) {
			// Keeps the animator's frame index but swaps in this type's sheet. A sprite whose name
			// ends in _7 becomes sprites[type][7].
			string animatedSpriteName = animationRenderer.sprite.name;
			animationRenderer.sprite = sprites[type][int.Parse(animatedSpriteName.Substring(animatedSpriteName.LastIndexOf("_") + 1))];
		}
	}
	
	void Update() {
		if (animateGroup) {
			if (timeToGroupAnimation > 0) {
				timeToGroupAnimation -= Time.deltaTime;
			} else {
				onAnimateGroup();
			}
			
		}
		
		// Если мы двигаемся вниз, то должны пересчитать индексы тотемы
		if (transform.position.y < prevPos) {
			prevPos = transform.position.y;
			updatePosition();			
		}

		// When the body falls asleep, prevPos is reset and the row is recomputed from the resting
		// height.
		bool newMoving = !rigid.IsSleeping();
		if (moving != newMoving) {
			moving = newMoving;
			if (!moving) {
				prevPos = transform.position.y;
				updatePosition();
			}
		}
		
	}
	
	void onAnimateGroup() {
		
		// This piece and every piece in groupItems get the same state. The timer restarts from
		// GameController's random interval, and the emotion clip plays only when sound is on.
		setState(groupAnimationState);
		
		foreach (Totem t in groupItems) {
			t.setState(groupAnimationState);
		}
		
		timeToGroupAnimation = GameController.getRandomAnimationTime(false);
		
		if (audioManager != null && audioManager.isSoundOn()) {
			groupAudio.clip = audioManager.emotions[groupAnimationState];
			groupAudio.Play();
		}
	}
	
	public void setSprites(Sprite normal, Sprite marked) {
		normalSprite = normal;
		markedSprite = marked;

		staticRenderer.sprite = normalSprite;
	}
	
	/// <summary>
	/// Taps are ignored while any popup is open or once the piece is being destroyed.
	/// </summary>
	void OnMouseDown() {
		if (!PopupController.popupActive && !destroyed) {
			field.onTotemClick(this);
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.CompareTag("TotemDestroyer")) {
			Destroy(gameObject);
		}
	}


	void OnCollisionEnter2D(Collision2D collision) {
		if (collision.gameObject.CompareTag("TotemDestroyer")) {
			Destroy(gameObject);
		}
	}
	
	public void mark (bool mark) {
		setState((mark) ? TOTEM_STATE_SELECTED : TOTEM_STATE_NORMAL);
		markedToDestroy = mark;
	}
	
	public void displayScore(int score) {
		scoreText.gameObject.SetActive(true);
		scoreText.text = "" + score;
	}
	
	public void scheduleMove(float time) {
		// Zero gravity holds the piece in place until moveDeferred restores gravity after the
		// given number of seconds.
		rigid.gravityScale = 0;
		StartCoroutine(moveDeferred(time));
	}
	
	IEnumerator moveDeferred(float time) {
		yield return new WaitForSeconds(time);
		rigid.gravityScale = 1;
	}
	
	/// <summary>
	/// Only ever moves the piece to a lower row. It takes the first trigger index above the local y
	/// that is also below posY. For example, posY 5 with triggers 0.5, 1.5, 2.5 and y 1.2 gives row
	/// 1. setPositionTriggers must run first, because Update calls this.
	/// </summary>
	void updatePosition() {
		for (int i=0; i<triggerPositions.Length; i++) {
			if (triggerPositions[i] > transform.localPosition.y && i < posY) {
				if (markedToDestroy) {
					field.resetGroup();
				}
				// The old selection and any animation group are reset before the piece claims the
				// grid slot at posX and the new posY.
				field.markGroup(this, false);

				if (animationState != TOTEM_STATE_NORMAL) {
					// Если тотемка изменила позицию, то она больше не является анимированной,
					// и ее надо убрать из анимационной группы
					field.resetAnimatedGroup();
				}

				posY = i;
				field.totems[posX, posY] = this;

				if (initialPosition != null) {
					// The spawn slot is cleared once, when the totem first enters the main grid; a later
					// piece may hold that slot by the time this one moves down again.
					field.newTotems[initialPosition.x, initialPosition.y] = null;
					initialPosition = null;
				}

				name = "Totem" + posX + "_" + posY;
				return;
			}
		}
	}
	
	public void setPositionTriggers(float[] triggers) {
		triggerPositions = triggers;
	}
	
	public void onDestroy() {
		destructionEffect.SetActive(true);
	}
	
	public void setState(int state) {
		
		// The state is stored even when the piece is destroyed, but its renderers and animator are
		// then left as they are.
		animationState = state;
		
		if (destroyed) {
			return;
		}
		
		// Only one renderer is shown at a time: the animation renderer for states 0 to 3, and the
		// static renderer for any other state.
		animated = (state >= TOTEM_STATE_YAWN && state <= TOTEM_STATE_SLEEPING);
		
		if (animationRenderer != null) {
			animationRenderer.enabled = animated;
		}
		
		if (staticRenderer != null) {
			staticRenderer.enabled = !animated;
			
			// Если статическая - то это нормальная или выделенная тотема
			if (!animated) {
				staticRenderer.sprite = (state == TOTEM_STATE_SELECTED) ? markedSprite : normalSprite;
			}
		} else {
			Debug.Log("NO STATIC RENDERER!!!!!!!!!!!");
		}
		
		
		if (animator != null) {
			animator.enabled = animated;
			
			if (animated) {
				animator.SetInteger("state", state);
				
				animator.Play(stateNames[state], -1, 0f);
				// Reverts after the length of the first clip in the controller, not the clip for
				// this state. A later animated state stops this timer and starts its own.
				if (restoring != null) {
					StopCoroutine(restoring);
				}
				restoring = StartCoroutine(restoreState(animator.runtimeAnimatorController.animationClips[0].length));
			}
		}
	}
	
	IEnumerator restoreState(float duration) {
		yield return new WaitForSeconds(duration);
		// Skips the reset if some other call has already made the piece static.
		if (animated) {
			setState(TOTEM_STATE_NORMAL);
		}
	}
}
