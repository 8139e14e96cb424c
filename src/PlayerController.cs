/*
 * Drives the player character in a 2D Unity platformer level: it reads on-screen buttons and keys,
 * moves a Rigidbody2D, sorts collisions by side, and runs score, lives, bullets, sound, ads and
 * the UI panels. Start must run first, because it looks up the panels, audio sources, effect
 * objects and saved score that every later handler uses. Update turns the shared `state`,
 * `velocity` and held-direction flags into rigidbody motion, while button handlers and collision
 * callbacks change those same fields. OnCollisionEnter2D works out which side was touched and
 * routes by tag to enemy, item, ground, anchor, death or finish handling, and deaths go through
 * DeadPlayer, which restarts a turn or ends the game. Score is saved per level in PlayerPrefs and
 * is also the currency for buying bullets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {
    #region member
    /// <summary>
    /// Shared tolerance with several uses: the lift applied at jump start, the contact margin in
    /// the bounds tests, the minimum horizontal speed that flips the sprite, and the step delay of
    /// the magic door loop.
    /// </summary>
    private const float heightToLanding = 0.1f;
    #region singleton
    /// <summary>
    /// Each constructed instance overwrites this reference, so Instance returns the most recently
    /// constructed controller.
    /// </summary>
    private static PlayerController current;
    public PlayerController()
    {
        current = this;
    }
    public static PlayerController Instance
    { 
        get
        {
            return current;
        }
    }
    #endregion
    #endregion

    #region public proprties
    /// <summary>
    /// The player's state machine, read and written by Update, the buttons and the collision
    /// handlers. Checks of the form `state &lt; PlayerState.Dead` treat every state ordered before
    /// Dead as live play.
    /// </summary>
    public PlayerState state;
    /// <summary>
    /// Bullets on hand; ButtonFire spends them, and Flower items and purchases add to them.
    /// </summary>
    public int bulletCount;
    public AudioClip[] Sounds;
    /// <summary>
    /// Score cost of one bullet, used in both directions by Exchange and ReExchange.
    /// </summary>
    public float BulletPrice = 10;
    #endregion

    #region private properties
        #region Power
        private Vector2 force;
        #endregion

        #region Panels
        private Animator animator;
        private int score;
        /// <summary>
        /// Horizontal speed that Update writes into the rigidbody: ±4 while moving, 0 when stopped,
        /// and decaying while in the air.
        /// </summary>
        private float velocity;
        private GameObject pausePanel;
        private GameObject buyPanel;
        private GameObject finishPanel;
        private GameObject losePanel;
        private Animator topBarAnimator;
        private Animator leftBarAnimator;
        private Animator finishPanelAnimator;
        #endregion
        #region Music,Sound

        private AudioSource audioPlayer;
        private AudioSource musicPlayer;
        private GameObject pnlSetting;

        #endregion
        #region Object
        private GameObject navigationBar;
        private PlusScore plusScore;
        private GameObject Bullet;
        private GameObject bulletInfo;
        private UnityEngine.UI.Image[] turns;
        /// <summary>
        /// Level number shown in the HUD; it picks the saved score key and limits the bullet hint
        /// to levels up to 2.
        /// </summary>
        public int Level;
        /// <summary>
        /// Level time at the last frame; Update adds the gap since this value to totalTime only
        /// while play is live.
        /// </summary>
        private float startTime;
        private float totalTime;
        #endregion

        #region State
        /// <summary>
        /// Level time at which the last jump began.
        /// </summary>
        private float timeStartJump;
        private bool isLeftDown;
        private bool isRigntDown;
        #endregion

        #region Effect

        private Dictionary<string, AudioClip> soundEffects = new Dictionary<string, AudioClip>();
        #endregion

        #region Execute
        /// <summary>
        /// Remaining lives, from 0 to 3, matching the three turn icons in `turns`.
        /// </summary>
        private int TurnCount = 3;
        private Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();
        /// <summary>
        /// Steps left in the magic door transfer; StartMagicDoor resets it to 20 on each use.
        /// </summary>
        private int countMagicDoor = 20;
        /// <summary>
        /// Respawn point, recorded on ground contact while Idle or Walking and restored by
        /// StartNewTurn.
        /// </summary>
        private Vector3 previosPos = Vector3.zero;
        /// <summary>
        /// Set by any collision that does not come from above and cleared by ButtonJump; jumps and
        /// grounded movement require it.
        /// </summary>
        private bool isLanded = true;
        private int countBlink = 4;
        #endregion
    #endregion

    #region Load ref
    /// <summary>
    /// Finds the HUD and panel objects by scene name and hides the ones that start closed. An
    /// object missing from the scene makes the lookup return null, and the next call on it throws,
    /// so the scene names here must match.
    /// </summary>
    private void LoadMenuBarObject()
    {
        navigationBar = GameObject.Find("NavBar");

        pnlSetting = GameObject.Find("pnlSetting");
        pnlSetting.SetActive(false);
        plusScore = GameObject.Find("PlusScore").GetComponent<PlusScore>();
        plusScore.gameObject.SetActive(false);
        topBarAnimator = GameObject.Find("BarPanel").GetComponent<Animator>();
        // The bullet hint lives under the top bar's "Bullet" child; AddScore shows it later.
        bulletInfo = topBarAnimator.transform.FindChild("Bullet").FindChild("Info").gameObject;
        bulletInfo.SetActive(false);
        losePanel = GameObject.Find("LosePanel");
        finishPanel = GameObject.Find("FinishPanel");
        buyPanel = GameObject.Find("BuyPanel");
        buyPanel.SetActive(false);
        finishPanelAnimator = finishPanel.GetComponent<Animator>();
        pausePanel = GameObject.Find("PausePanel");
        // The pause panel's animator drives the slide between the MoveLeft and MoveCenter
        // triggers.
        leftBarAnimator = pausePanel.GetComponent<Animator>();
        losePanel.SetActive(false);
        finishPanel.SetActive(false);

        // The three life icons; UpdateTurn colors them from TurnCount.
        turns = new Image[3];
        turns[0] = GameObject.Find("Turn1").GetComponent<Image>();
        turns[1] = GameObject.Find("Turn2").GetComponent<Image>();
        turns[2] = GameObject.Find("Turn3").GetComponent<Image>();
        GameObject.Find("Level").transform.GetChild(0).GetComponent<Text>().text = Level.ToString();
    }
    /// <summary>
    /// Shows the first TurnCount icons as white and the rest as gray. For example, TurnCount 2
    /// makes turns[0] and turns[1] white and turns[2] gray. TurnCount must stay within 0..3, or the
    /// first loop indexes past the array.
    /// </summary>
    private void UpdateTurn()
    {
        for (int i = 0; i < TurnCount; i++)
        {
            turns[i].color = Color.white;
        }
        for (int i = TurnCount; i < turns.Length;i++)
        {
            turns[i].color = Color.gray;
        }
    }
    /// <summary>
    /// Final loss after the last life: shows the lose panel, collapses the top bar, sets Dead so
    /// input and collisions stop, plays the game-over clip, stops the music and starts the delayed
    /// ad.
    /// </summary>
    private void LoseGame()
    {
        losePanel.SetActive(true);
        topBarAnimator.SetTrigger("Collapse");
        state = PlayerState.Dead;
        animator.SetInteger("State", (int)state);
        navigationBar.SetActive(false);
        audioPlayer.clip = soundEffects["gameover"];
        audioPlayer.Play();
        musicPlayer.Stop();
        ShowAd();
    }

    private void ShowAd()
    {
        StartCoroutine(ShowAdDelay());
        
    }
    /// <summary>
    /// Adds a banner through the ad wrapper, waits one second, then shows an ad and loads the next
    /// one.
    /// </summary>
    private IEnumerator ShowAdDelay()
    {
        StartApp.StartAppWrapper.addBanner();
        yield return new WaitForSeconds(1f);
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();
    }
    /// <summary>
    /// Finishes the level: fills the finish panel, records the best time, saves the score for the
    /// next level and stops the music.
    /// </summary>
    private void WinGame()
    {
        finishPanel.SetActive(true);
        Transform labels = finishPanel.transform.FindChild("Labels");
        labels.FindChild("ScoreLabel").GetComponent<Text>().text = score.ToString();
        labels.FindChild("TimeLabel").GetComponent<Text>().text = Mathf.Round(totalTime).ToString();
        // The best time is keyed by the loaded scene index and defaults to float.MaxValue, so the
        // first win always sets a record.
        float bestTime = PlayerPrefs.GetFloat("Level" + Application.loadedLevel.ToString() + "BEST",float.MaxValue);
        if (totalTime < bestTime)
        {
            PlayerPrefs.SetFloat("Level" + Application.loadedLevel.ToString() + "BEST", totalTime);
            bestTime = totalTime;
        }
        // The score is saved under the next level's key, which Start reads back through
        // `"TOTAL_SCORE" + Level`. This carries the score forward, for example from level 3 to
        // level 4 under "TOTAL_SCORE4".
        PlayerPrefs.SetInt("TOTAL_SCORE" + (Level + 1).ToString(), score);
        labels.FindChild("BestTimeLabel").GetComponent<Text>().text = Mathf.Round(bestTime).ToString();
        topBarAnimator.SetTrigger("Collapse");
        state = PlayerState.Win;
        // The animator gets Idle even though `state` is Win, so the character is drawn standing.
        animator.SetInteger("State", (int)PlayerState.Idle);
        velocity = 4;
        navigationBar.SetActive(false);
        audioPlayer.clip = soundEffects["clear"];
        audioPlayer.Play();
        musicPlayer.Stop();
        PlayerPrefs.Save();

        StartApp.StartAppWrapper.loadAd();
        StartApp.StartAppWrapper.addBanner();
    }
    /// <summary>
    /// Sets up the two AudioSources on the main camera, index 0 for music and index 1 for effects,
    /// so the camera needs at least two. Mute flags come from the MUSIC and SOUND prefs, where 1 or
    /// a missing key means on. Clips are keyed by lowercase name, so two clips whose names differ
    /// only in case make Add throw.
    /// </summary>
    private void LoadSoundConfig()
    {
        audioPlayer = Camera.main.GetComponents<AudioSource>()[1];
        musicPlayer = Camera.main.GetComponents<AudioSource>()[0];
        bool isOn = PlayerPrefs.GetInt("MUSIC", 1) == 1;
        musicPlayer.mute = !isOn;
        isOn = PlayerPrefs.GetInt("SOUND", 1) == 1;
        audioPlayer.mute = !isOn;
        foreach (AudioClip ac in Sounds)
        {
            soundEffects.Add(ac.name.ToLower(), ac);
        }
    }
    /// <summary>
    /// Registers each child of "Effects" under its lowercase name and hides it, so PlayEffect can
    /// reuse one object per name. The hidden "bullet" child is the template that ButtonFire clones.
    /// </summary>
    private void LoadEffects()
    {
        Transform tranEffect = gameObject.transform.FindChild("Effects");
        for (int i=0; i<tranEffect.childCount; i++)
        {
            GameObject obj = tranEffect.GetChild(i).gameObject;
            effects.Add(obj.name.ToLower(), obj);
            obj.SetActive(false);
        }
        this.Bullet = this.gameObject.transform.FindChild("bullet").gameObject;
        Bullet.SetActive(false);
    }
    #endregion
    #region Utils
    /// <summary>
    /// The order matters: UpdateTurn and UpdateBullet need the objects found by LoadMenuBarObject,
    /// and the animator must exist before any state change writes to it. The score starts from the
    /// value saved for this level, or 0.
    /// </summary>
    private void Start()
    {
        LoadMenuBarObject();
        LoadSoundConfig();
        LoadEffects();
        animator = GetComponent<Animator>();
        UpdateTurn();
        UpdateBullet();
        score = PlayerPrefs.GetInt("TOTAL_SCORE" + Level.ToString(), 0);
        GameObject.Find("Score").GetComponentInChildren<Text>().text = score.ToString();
        totalTime = 0;
        startTime = Time.timeSinceLevelLoad;
        StartApp.StartAppWrapper.removeBanner();
        StartApp.StartAppWrapper.loadAd();
    }
    /// <summary>
    /// Opens or closes the settings panel. On open, child 1's indicator is shown when effects are
    /// muted and child 0's when music is muted.
    /// </summary>
    public void ToogleSettings()
    {
        pnlSetting.SetActive(!pnlSetting.activeSelf);
        if (pnlSetting.activeSelf)
        {
            pnlSetting.transform.GetChild(1).transform.GetChild(0).gameObject.SetActive(audioPlayer.mute);
            pnlSetting.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(musicPlayer.mute);
        }
    }
    /// <summary>
    /// Flips the stored MUSIC or SOUND pref rather than the source's current mute flag, then
    /// applies the new value to the source and its indicator. The two stay in step because
    /// LoadSoundConfig set the mute flags from the same prefs.
    /// </summary>
    public void ToogleMute(bool isMusicSetting)
    {
        if (isMusicSetting)
        {
            bool isMusic = PlayerPrefs.GetInt("MUSIC", 1) == 1;
            isMusic = !isMusic;
            musicPlayer.mute = !isMusic;

            PlayerPrefs.SetInt("MUSIC", isMusic ? 1 : 0);
            pnlSetting.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(!isMusic);
            
        }
        else
        {
            bool isSound = PlayerPrefs.GetInt("SOUND", 1) == 1;
            isSound = !isSound;

            PlayerPrefs.SetInt("SOUND", isSound ? 1 : 0);
            audioPlayer.mute = !isSound;
            pnlSetting.transform.GetChild(1).transform.GetChild(0).gameObject.SetActive(!isSound);
        }
    }
    /// <summary>
    /// Loads the next level through the level manager, or the "MainMenu" scene when there is none.
    /// </summary>
    public void ButtonNextLevelClick()
    {
        if (MadLevelManager.MadLevel.HasNext(MadLevelManager.MadLevel.Type.Level))
        {
            MadLevelManager.MadLevel.LoadNext(MadLevelManager.MadLevel.Type.Level);
        }
        else
        {
            MadLevelManager.MadLevel.LoadLevelByName("MainMenu");
        }
    }
    public void ButtonMenuClick()
    {
        ShowAd();
        // The scene load ends ShowAd's delayed show, so the ad is shown at once.
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();
        Application.LoadLevel("MainMenu");
    }
    /// <summary>
    /// Same sequence as ButtonMenuClick, but goes to the level select scene.
    /// </summary>
    public void ButtonLevelClick()
    {
        ShowAd();
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();
        Application.LoadLevel("LevelSelect");
    }
    /// <summary>
    /// Closes the lose, finish and pause views and returns to Idle. MoveCenter is reset before
    /// MoveLeft is set, so a pending pause trigger cannot replay.
    /// </summary>
    public void ButtonResumeClick()
    {
        losePanel.SetActive(false);
        finishPanel.SetActive(false);
        navigationBar.SetActive(true);
        leftBarAnimator.ResetTrigger("MoveCenter");
        leftBarAnimator.SetTrigger("MoveLeft");
        topBarAnimator.SetTrigger("Expand");
        state = PlayerState.Idle;
        musicPlayer.Play();
        StartApp.StartAppWrapper.removeBanner();
        StartApp.StartAppWrapper.loadAd();
    }
    /// <summary>
    /// Pauses: slides the pause panel to the center, collapses the top bar, pauses the music
    /// without stopping it, so Resume continues from the same point, and sets Pause.
    /// </summary>
    public void ButtonPauseClick()
    {
        leftBarAnimator.ResetTrigger("MoveLeft");
        leftBarAnimator.SetTrigger("MoveCenter");
        topBarAnimator.SetTrigger("Collapse");
        audioPlayer.clip = soundEffects["pause"];
        audioPlayer.Play();
        musicPlayer.Pause();
        navigationBar.SetActive(false);
        state = PlayerState.Pause;
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();
    }
    /// <summary>
    /// Score cost of a number of bullets, rounded: 3 bullets at price 10 cost 30.
    /// </summary>
    private int Exchange(int bullet)
    {
        return Mathf.RoundToInt(bullet * BulletPrice);
    }
    /// <summary>
    /// Most bullets a score can buy, rounded down: a score of 47 at price 10 buys 4.
    /// </summary>
    private int ReExchange(int coin)
    {
        return Mathf.FloorToInt(coin / BulletPrice);
    }
    /// <summary>
    /// Input-field change handler. For example, with score 47 and input "9", Exchange gives 90,
    /// which is more than 47, so the field is rewritten to ReExchange(47) = 4.
    /// </summary>
    public void TextBuyChange(string st)
    {
        // An input that is empty, only whitespace or not an int (a lone minus sign) is left as it
        // is. Otherwise the amount is capped at what the score can afford and raised to 0 if
        // negative, and the corrected text is written back to the field.
        if (st.Trim().Length>0)
        {
            int bullet;
            if (!int.TryParse(st, out bullet))
                return;
            if (Exchange(bullet) > score)
            {
                bullet = ReExchange(score);
                buyPanel.transform.FindChild("InputField").GetComponent<InputField>().text = bullet.ToString();
            }
            else
            {
                if (bullet<0)
                {
                    bullet = 0;
                    buyPanel.transform.FindChild("InputField").GetComponent<InputField>().text = bullet.ToString();
                }
            }
        }
    }
    /// <summary>
    /// Closes the buy panel and returns to Idle; ButtonCommitBuyClick calls it after a valid
    /// purchase.
    /// </summary>
    public void ButtonCloseBuyClick()
    {
        StartApp.StartAppWrapper.removeBanner();
        StartApp.StartAppWrapper.loadAd();
        buyPanel.SetActive(false);
        topBarAnimator.SetTrigger("Expand");
        state = PlayerState.Idle;
    }
    public void ButtonCommitBuyClick()
    {
        string text = buyPanel.transform.FindChild("InputField").GetComponent<InputField>().text;
        int bullet;
        // A failed parse leaves bullet at 0, which the check below rejects.
        int.TryParse(text, out bullet);
        // Zero, negative, unaffordable or unreadable amounts are ignored, and the buy panel stays
        // open.
        if (Exchange(bullet) > score || bullet<=0)
            return;
        ButtonCloseBuyClick();
        bulletCount += bullet;
        score -= Exchange(bullet);
        UpdateBullet();
        // Adding 0 refreshes the score label and the bullet hint after the deduction, and plays
        // the coin sound.
        AddScore(0);
    }
    /// <summary>
    /// Opens the buy panel only during live play and sets Pause. Both the "Max" label and the input
    /// start at the largest affordable amount.
    /// </summary>
    public void ButtonBuyClick()
    {
        if (state < PlayerState.Dead)
        {
            buyPanel.SetActive(true);
            topBarAnimator.SetTrigger("Collapse");
            audioPlayer.clip = soundEffects["pause"];
            audioPlayer.Play();
            state = PlayerState.Pause;
            buyPanel.transform.FindChild("MaxBullet").GetComponent<Text>().text = "(Max:" + ReExchange(score).ToString() + ")";
            buyPanel.transform.FindChild("InputField").GetComponent<InputField>().text = ReExchange(score).ToString();
            StartApp.StartAppWrapper.showAd();
            StartApp.StartAppWrapper.loadAd();
        }
    }
    public void ButtonResetGameClick()
    {
        MadLevelManager.MadLevel.ReloadCurrent();
        StartApp.StartAppWrapper.removeBanner();
        StartApp.StartAppWrapper.loadAd();
    }
    /// <summary>
    /// On the ground, this starts walking left by setting the held flag that Update reads. In the
    /// air, it only sets velocity to -4, and that value then decays.
    /// </summary>
    public void ButtonMoveLeftDown()
    {
        if (state == PlayerState.Idle || state == PlayerState.Walking)
        {
            isLeftDown = true;
            state = PlayerState.Walking;
            animator.SetInteger("State",(int)state);
        }
        else
        {
            if (state == PlayerState.Jumping)
                velocity = -4;
        }
    }
    /// <summary>
    /// Releases the held flag for one side; Update returns a walking player to Idle once both flags
    /// are clear.
    /// </summary>
    public void ButtonMoveUp(bool isLeft)
    {
        if (isLeft)
        {
            isLeftDown = false;
        }
        else
        {
            isRigntDown = false;
        }
    }
    public void ButtonMoveRightDown()
    {
        if (state == PlayerState.Idle || state == PlayerState.Walking)
        {
            isRigntDown = true;
            state = PlayerState.Walking;
            animator.SetInteger("State", (int)state);
        }
        else
        {
            if (state == PlayerState.Jumping)
                velocity = 4;
        }
    }
    /// <summary>
    /// Starts a jump only when the player is landed, not already jumping and in live play. The
    /// player is detached from any anchor parent, lifted by heightToLanding and pushed up with a
    /// force of 350. isLanded stays false until a collision sets it again.
    /// </summary>
    public void ButtonJump()
    {
        if (state != PlayerState.Jumping && state < PlayerState.Dead)
        {
            if (isLanded)
            {
                if (transform.parent != null)
                {
                    transform.SetParent(null);
                }
                timeStartJump = Time.timeSinceLevelLoad;
                isLanded = false;
                state = PlayerState.Jumping;
                animator.SetInteger("State", (int)state);
                force = Vector2.up * 350;
                Vector3 position = transform.position;
                position.y += heightToLanding;
                transform.position = position;
                GetComponent<Rigidbody2D>().AddForce(force);
                audioPlayer.clip = soundEffects["jump"];
                audioPlayer.Play();
            }
        }
    }
    /// <summary>
    /// Spends one bullet and clones the hidden template beside the player, on the facing side. A
    /// negative scale x means facing right, so the offset is +0.1 and Fire receives +1.
    /// </summary>
    public void ButtonFire()
    {
        if (bulletCount>0 && state<PlayerState.Dead)
        {
            bulletCount--;
            UpdateBullet();
            GameObject newObj = (GameObject)Instantiate(Bullet);
            newObj.transform.position = gameObject.transform.position + new Vector3(-0.1f*Mathf.Sign(gameObject.transform.localScale.x), 0, 0);
            Bullet bullet = newObj.GetComponent<Bullet>();
            newObj.SetActive(true);
            bullet.Fire(-Mathf.Sign(gameObject.transform.localScale.x));
        }
    }
    /// <summary>
    /// Plays a clip by case-insensitive name. An unknown name does nothing, unlike the direct
    /// dictionary lookups elsewhere.
    /// </summary>
    public void PlaySoundEffect(string name)
    {
        if (soundEffects.ContainsKey(name.ToLower()))
        {
            audioPlayer.clip = soundEffects[name.ToLower()];
            audioPlayer.Play();
        }
    }
    /// <summary>
    /// Adds to the score and refreshes the label. On levels up to 2, whenever the score can buy at
    /// least one bullet, the bullet hint is shown again.
    /// </summary>
    public void AddScore(int addscore)
    {
        score += addscore;
        GameObject.Find("Score").GetComponentInChildren<Text>().text = score.ToString();
        PlaySoundEffect("coin");
        if (ReExchange(score) > 0 && bulletInfo != null && Level<=2)
        {
            bulletInfo.SetActive(true);
            bulletInfo.GetComponent<DeadAfterTime>().StartWeak();
        }
    }
    private void UpdateBullet()
    {
        topBarAnimator.gameObject.transform.FindChild("Bullet").GetComponentInChildren<Text>().text = bulletCount.ToString();
    }
    #endregion
    #region Update
    /// <summary>
    /// Runs every frame and turns the state and input flags into rigidbody velocity, facing and
    /// timing.
    /// </summary>
    private void Update()
    {
        // While alive, rotation is pinned to zero so collisions cannot tip the character over.
        if (state<PlayerState.Dead)
        {
            GetComponent<Rigidbody2D>().rotation = 0;
            transform.rotation = Quaternion.identity;
        }

        // Time counts during live play and also during the WaitNew transfer. startTime is reset
        // every frame either way, so time spent outside these states is never added later.
        if (state<PlayerState.Dead || state == PlayerState.WaitNew)
        {
            totalTime += Time.timeSinceLevelLoad - startTime;
        }
        startTime = Time.timeSinceLevelLoad;
        // Held buttons set the grounded speed only when landed.
        if (state == PlayerState.Idle || state == PlayerState.Walking)
        {
            if (isLanded)
            {
                if (isLeftDown)
                    velocity = -4;
                if (isRigntDown)
                    velocity = 4;
            }
        }
        // An Idle player on the ground has velocity applied as well, so a speed set by a button
        // press this frame takes effect.
        if (state == PlayerState.Idle)
        {
            if (isLanded)
                GetComponent<Rigidbody2D>().velocity = new Vector2(velocity, GetComponent<Rigidbody2D>().velocity.y);
        }
        else
        {
            if (state == PlayerState.Walking)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(velocity, GetComponent<Rigidbody2D>().velocity.y);
                // When both buttons are released, the player stops and drops to Idle.
                if (!isLeftDown && !isRigntDown)
                {
                    velocity = 0;
                    state = PlayerState.Idle;
                    animator.SetInteger("State", (int)state);
                }
            }
            else
            {
                if(state == PlayerState.Jumping)
                {
                    // In the air the horizontal speed eases toward zero by 0.01 per frame, so 4
                    // becomes 3.99 after one frame. The next collision that sets isLanded switches
                    // to Walking.
                    if(velocity != 0)
                        velocity -= Mathf.Sign(velocity)*0.01f;
                    GetComponent<Rigidbody2D>().velocity = new Vector2(velocity, GetComponent<Rigidbody2D>().velocity.y);
                    if(isLanded)
                    {
                        state = PlayerState.Walking;
                        animator.SetInteger("State", (int)state);
                    }
                }
            }
        }
        // The sprite faces the direction of motion once the horizontal speed reaches 0.1. Scale x
        // becomes -|x| * sign(vx), so moving right gives a negative scale.
        if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) >= heightToLanding && state<PlayerState.Dead)
            transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x) * Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x), transform.localScale.y, 1);

        // Keyboard keys call the same handlers as the on-screen buttons. A key-up event releases a
        // side only if that side is currently held.
        if (state<PlayerState.Dead)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                ButtonJump();
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                this.ButtonFire();
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                this.ButtonMoveLeftDown();
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                this.ButtonMoveRightDown();
            }
            if (isRigntDown && Input.GetKeyUp(KeyCode.RightArrow))
            {
                this.ButtonMoveUp(false);
            }
            if (isLeftDown && Input.GetKeyUp(KeyCode.LeftArrow))
            {
                this.ButtonMoveUp(true);
            }
        }
    }
    #endregion
    #region OnCollisionEnter2D
    /// <summary>
    /// Decides who dies when the player hits a MovingEnemy. The player dies on sides matching
    /// GetCollisionSide, or on any side when that is None. The enemy dies on sides matching
    /// GetDeadSide, or on any side when that is None, and an enemy kill overrides a player kill.
    /// For example, landing on top (isTop) of an enemy whose GetDeadSide is Top kills the enemy
    /// even if its GetCollisionSide is None.
    /// </summary>
    private void ProcessEnemy(Collision2D collision, bool isLeft, bool isRight, bool isTop, bool isBottom)
    {
        MovingEnemy me = collision.gameObject.GetComponent<MovingEnemy>();
        if (me == null)
            return;
        bool isKillPlayer = false;
        bool isKillEnemy = false;
        DeadSide enemySide = me.GetCollisionSide();
        DeadSide playerSide = me.GetDeadSide();
        if (isLeft)
        {
            if (enemySide == DeadSide.None || enemySide == DeadSide.Left)
            {
                isKillPlayer = true;
            }
        }

        if (isRight)
        {
            if (enemySide == DeadSide.None || enemySide == DeadSide.Right)
            {
                isKillPlayer = true;
            }
        }

        if (isTop)
        {
            if (enemySide == DeadSide.None || enemySide == DeadSide.Top)
            {
                isKillPlayer = true;
            }
        }

        if (isBottom)
        {
            if (enemySide == DeadSide.None || enemySide == DeadSide.Bottom)
            {
                isKillPlayer = true;
            }
        }

        if (isTop)
        {
            if (playerSide == DeadSide.None || playerSide == DeadSide.Top)
            {
                isKillEnemy = true;
                isKillPlayer = false;
            }
        }
        if (isBottom)
        {
            if (playerSide == DeadSide.None || playerSide == DeadSide.Bottom)
            {
                isKillEnemy = true;
                isKillPlayer = false;
            }
        }
        if (isLeft)
        {
            if (playerSide == DeadSide.None || playerSide == DeadSide.Left)
            {
                isKillEnemy = true;
                isKillPlayer = false;
            }
        }

        if (isRight)
        {
            if (playerSide == DeadSide.None || playerSide == DeadSide.Right)
            {
                isKillEnemy = true;
                isKillPlayer = false;
            }
        }

        if (isKillEnemy)
        {
            KillEnemy(me);
        }
        else
        {
            if (isKillPlayer)
            {
                DeadPlayer();
            }
        }
    }
    /// <summary>
    /// Takes one life. While lives remain, it plays the die sound, sets Dead and starts the respawn
    /// coroutine. Random.Range(1, 3) on ints returns 1 or 2, so about half of these deaths also
    /// show an ad. At zero lives it goes to LoseGame instead.
    /// </summary>
    void DeadPlayer()
    {
        TurnCount--;
        if (TurnCount > 0)
        {
            this.PlaySoundEffect("die");
            UpdateTurn();
            state = PlayerState.Dead;
            animator.SetInteger("State", (int)state);
            StartCoroutine(StartNewTurn());
            int number = Random.Range(1, 3);
            if (number == 1)
                ShowAd();
        }
        else
        {
            LoseGame();
        }

    }
    /// <summary>
    /// Awards the enemy's score. A reborn enemy is hidden and reactivated by RebornEnemy after 10
    /// seconds; any other enemy is destroyed.
    /// </summary>
    public void KillEnemy(MovingEnemy enemy)
    {
        AddScore(enemy.Score);
        if (enemy.IsReborn)
        {
            enemy.gameObject.SetActive(false);
            StartCoroutine(RebornEnemy(enemy.gameObject));
        }
        else
        {
            Destroy(enemy.gameObject);
        }
    }
    private IEnumerator RebornEnemy(GameObject obj)
    {
        yield return new WaitForSeconds(10f);
        obj.SetActive(true);
    }
    /// <summary>
    /// Handles a solid collision with an object tagged Item, by its ItemType.
    /// </summary>
    private void ProcessItem(Collision2D collision, bool isLeft, bool isRight, bool isTop, bool isBottom)
    {
        ItemInfo ii = collision.gameObject.GetComponent<ItemInfo>();
        if (ii == null)
            return;
        switch (ii.Type)
        {
            case ItemType.Coin:
                AddScore(ii.Score);
                Destroy(collision.gameObject);
                break;
            // A mushroom restores one life while fewer than 3 remain; at full lives it gives its
            // score instead.
            case ItemType.MushRoom:
                if (TurnCount < 3)
                {
                    PlaySoundEffect("flagpole");
                    TurnCount++;
                    UpdateTurn();
                    animator.SetInteger("State", (int)PlayerState.MiniMode);
                }
                else
                {
                    AddScore(ii.Score);
                    PlaySoundEffect("flagpole");
                }
                PlayEffect("star", gameObject.transform.position);
                Destroy(collision.gameObject);
                break;
            case ItemType.Flower:
                bulletCount += ii.Score;
                UpdateBullet();
                PlaySoundEffect("flagpole");
                PlayEffect("star", gameObject.transform.position);
                Destroy(collision.gameObject);
                break;
            // A block reacts only when hit from below (isBottom, meaning the block is above the
            // player) with a relative y velocity of at least 0.2. Without a replacement sprite it
            // breaks and is destroyed. Otherwise its type becomes None, which no case handles, so
            // later hits do nothing.
            case ItemType.UnknowItem:
                if (isBottom)
                {
                    if (collision.relativeVelocity.y >= 0.2f)
                    {
                        PlaySoundEffect("brick");
                        AddScore(ii.Score);
                        ii.NewObject();
                        if (ii.NewSprite == null)
                        {
                            PlayEffect("break", collision.gameObject.transform.position);
                            Destroy(collision.gameObject);
                        }
                        else
                        {
                            PlayEffect("star", collision.gameObject.transform.position);
                            ii.Type = ItemType.None;
                        }
                    }
                }
                break;
            case ItemType.HiddenObjects:
                ii.NewObject();
                Destroy(collision.gameObject);
                break;
            // Returning while in WaitNew keeps a second contact from starting another transfer.
            // The door's MovingEnemy component supplies the side from which it can be entered,
            // with None meaning any side.
            case ItemType.MagicDoor:
                if (state == PlayerState.WaitNew)
                    return;
                MovingEnemy me = collision.gameObject.GetComponent<MovingEnemy>();
                bool ok = false;
                DeadSide ds = me.GetCollisionSide();
                if(ds == DeadSide.Top || ds == DeadSide.None)
                {
                    if (isTop)
                    {
                        ok = true;
                    }
                }
                if (ds == DeadSide.Right || ds == DeadSide.None)
                {
                    if (isRight)
                    {
                        ok = true;
                    }
                }
                if (ds == DeadSide.Bottom || ds == DeadSide.None)
                {
                    if (isBottom)
                    {
                        ok = true;
                    }
                }
                if (ds == DeadSide.Left || ds == DeadSide.None)
                {
                    if (isLeft)
                    {
                        ok = true;
                    }
                }
                if(ok)
                {
                    state = PlayerState.WaitNew;
                    StartCoroutine(StartMagicDoor(collision));
                }
                break;
        }
    }
    /// <summary>
    /// Holds the player on the door's x and z for 20 steps of 0.1 seconds, about 2 seconds. The
    /// door parent's collider is made a trigger during this so it does not block the player. The
    /// player is then moved to NewObjects[0], the collider is restored and the state goes back to
    /// Idle.
    /// </summary>
    IEnumerator StartMagicDoor(Collision2D collision)
    {
        countMagicDoor = 20;
        collision.gameObject.transform.parent.collider2D.isTrigger = true;
        while (countMagicDoor > 0)
        {
            Vector3 v = gameObject.transform.position;
            v.z = collision.gameObject.transform.position.z;
            v.x = collision.gameObject.transform.position.x;
            gameObject.transform.position = v;
            countMagicDoor--;
            yield return new WaitForSeconds(heightToLanding);
        }
        ItemInfo item = collision.gameObject.GetComponent<ItemInfo>();
        gameObject.transform.position = item.NewObjects[0].transform.position;
        collision.gameObject.transform.parent.collider2D.isTrigger = false;
        state = PlayerState.Idle;
        animator.SetInteger("State", (int)state);
    }
    /// <summary>
    /// Moves the pooled effect for this name, lowercased, to the position, plays it and hides it
    /// after 0.5 seconds. An unregistered name makes the dictionary lookup throw. Each name has a
    /// single object, so a second call within 0.5 seconds moves that same object.
    /// </summary>
    private void PlayEffect(string name, Vector3 postion)
    {
        effects[name.ToLower()].transform.position = postion;
        effects[name.ToLower()].SetActive(true);
        effects[name.ToLower()].GetComponent<ParticleSystem>().Play();
        StartCoroutine(PlayEffectDelay(name));
    }
    private IEnumerator PlayEffectDelay(string name)
    {
        yield return new WaitForSeconds(0.5f);
        effects[name.ToLower()].SetActive(false);
    }
    #endregion
    #region OnTriggerEnter2D
    /// <summary>
    /// Trigger colliders handle only coins, mushrooms and flowers, with the same results as the
    /// matching cases in ProcessItem. Other item types are ignored here.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        ItemInfo ii = collision.gameObject.GetComponent<ItemInfo>();
        if (ii == null)
            return;
        switch (ii.Type)
        {
            case ItemType.Coin:
                AddScore(ii.Score);
                Destroy(collision.gameObject);
                break;
            case ItemType.MushRoom:
                if (TurnCount < 3)
                {
                    PlaySoundEffect("flagpole");
                    TurnCount++;
                    UpdateTurn();
                    animator.SetInteger("State", (int)PlayerState.MiniMode);
                }
                else
                {
                    AddScore(ii.Score);
                    PlaySoundEffect("flagpole");
                }
                PlayEffect("star", gameObject.transform.position);
                Destroy(collision.gameObject);
                break;
            case ItemType.Flower:
                bulletCount += ii.Score;
                UpdateBullet();
                PlaySoundEffect("flagpole");
                PlayEffect("star", gameObject.transform.position);
                Destroy(collision.gameObject);
                break;
        }
    }
    #endregion
    #region OnCollisionEnter2D
    /// <summary>
    /// Classifies a contact by side and routes it by tag. Every contact first detaches the player
    /// from any anchor; an Anchor contact may then attach it again.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (state >= PlayerState.Dead)
            return;
        if (transform.parent != null)
        {
            transform.SetParent(null);
        }
        Bounds objBound = collision.gameObject.collider2D.bounds;
        Bounds playerBound = collider2D.bounds;

        // A side counts as touching when the gap between the centers differs from the half-size
        // sum by at most 0.1. For example, with player x 0, object x 1 and both widths 1, |1 - 1|
        // = 0 counts as touching.
        bool isXTouch = Mathf.Abs(Mathf.Abs(objBound.center.x - playerBound.center.x) - (objBound.size.x + playerBound.size.x) / 2) <= heightToLanding;
        bool isYTouch = Mathf.Abs(Mathf.Abs(objBound.center.y - playerBound.center.y) - (objBound.size.y + playerBound.size.y) / 2) <= heightToLanding;

        bool isLeft = false;
        bool isRigth = false;
        bool isTop = false;
        bool isBottom = false;

        // isLeft is set when the object's center has the greater x, and isRigth when it has the
        // smaller x.
        if (isXTouch)
        {
            if (objBound.center.x > playerBound.center.x)
            {
                isLeft = true;
            }
        }
        if (isXTouch)
        {
            if (objBound.center.x < playerBound.center.x)
            {
                isRigth = true;
            }
        }
        if (isYTouch)
        {
            // isTop means the object's center is below the player, so the player is standing on
            // it; isBottom means it is above.
            if (objBound.center.y < playerBound.center.y)
            {
                isTop = true;

                if (transform.parent != null)
                    gameObject.transform.parent = null;
            }
        }
        if (isYTouch)
        {
            if (objBound.center.y > playerBound.center.y)
            {
                isBottom = true;
            }
        }
        // Any contact not coming from above counts as landing, including side contacts.
        if (!isBottom)
        {
            isLanded = true;
        }
        // Zeroes velocity only when it points toward the touched side, so the player can still
        // move away.
        if (isLeft)
        {
            if (velocity > 0)
                velocity = 0;
        }
        if (isRigth)
        {
            if (velocity < 0)
                velocity = 0;
        }
        if (collision.gameObject.tag=="Enemy")
        {
            this.ProcessEnemy(collision, isLeft, isRigth, isTop, isBottom);
        }
        else
        {
            if (collision.gameObject.tag == "Item")
            {
                this.ProcessItem(collision, isLeft, isRigth, isTop, isBottom);
            }
            else
            {
                if (collision.gameObject.tag == "Ground")
                {
                    // Ground reached while Idle or Walking becomes the respawn point.
                    if(state==PlayerState.Idle || state == PlayerState.Walking)
                    {
                        previosPos = gameObject.transform.position;
                    }
                }
                else
                {
                    if (collision.gameObject.tag == "Anchor")
                    {
                        if (state < PlayerState.Dead)
                        {
                            // The player rides an Anchor by becoming its child when touching it
                            // from above or from either side.
                            if (isTop || isLeft || isRigth)
                            {
                                transform.SetParent(collision.gameObject.transform);
                            }
                        }
                    }
                    else
                    {
                        if (collision.gameObject.tag == "Dead")
                        {
                            DeadPlayer();
                        }
                        else
                        {
                            if(collision.gameObject.tag == "Finish")
                            {
                                WinGame();
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Respawn after losing a life: wait 1 second as Dead, then show the MiniMode animation, move
    /// to the last ground position and mark the player landed. After 1 more second, return to Idle
    /// with the held flags, stored velocity and rigidbody velocity all cleared, so input from
    /// before the death does not carry over.
    /// </summary>
    IEnumerator StartNewTurn()
    {
        gameObject.transform.parent = null;
        countBlink = 8;
        yield return new WaitForSeconds(1);
        animator.SetInteger("State", (int)PlayerState.MiniMode);
        transform.position = previosPos;
        isLanded = true;
        yield return new WaitForSeconds(1);
        state = PlayerState.Idle;
        animator.SetInteger("State", (int)state);
        isLeftDown = false;
        isRigntDown = false;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        velocity = 0;
    }
    #endregion
}
