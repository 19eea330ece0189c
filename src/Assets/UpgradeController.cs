/*
 * Runs the pre-game upgrade screen. Each frame until GameController.gameIsStarted turns true, it
 * recomputes the bullet and pet upgrade prices, refreshes the coin, level and type displays, and
 * checks for a released tap or click. A raycast under the pointer picks the button by object name.
 * A purchase deducts and saves coins, calls the matching PlayerController upgrade and plays a
 * sound; a shortfall plays a different sound and pulses the coin display. Taps are locked for one
 * second after each button press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeController : MonoBehaviour {
    internal bool canShowUpgradePanel;
    /// <summary>
    /// Set false on each button press and back to true by reactivateTap a second later, so
    /// inputManager ignores taps in between.
    /// </summary>
    private bool canTap = false;
    private GameObject player;
    public GameObject pet;
    public Material[] availableUpgradeCircleImages;
    public GameObject availableCoinsUI;
    public GameObject playerBulletCircle;
    public GameObject playerBulletTypeInt;
    public GameObject PlayerBulletUpgradeCost;
    public GameObject playerPetCircle;
    public GameObject playerPetTypeInt;
    public GameObject PlayerPetUpgradeCost;
    private int playerBulletUpgradePrice = 0;
    private int playerPetUpgradePrice = 0;
    public AudioClip tapSfx;
    public AudioClip notEnoughCoinSfx;
    private RaycastHit hitInfo = new RaycastHit();
    private Ray ray;

    void Awake() {
        canTap = true;
        canShowUpgradePanel = true;
        player = GameObject.FindGameObjectWithTag("Player");
    }

    void Update() {

        if(GameController.gameIsStarted) {
            // Deactivating the object stops Update and also stops coroutines started on this
            // component.
            gameObject.SetActive(false);
            return;
        }

        StartCoroutine(inputManager());
        calculateUpgradeCost();
        monitorUpgradeStatus();
    }

    void monitorUpgradeStatus()
    {
        availableCoinsUI.GetComponent<TextMesh>().text = "Your coins: " + PlayerController.totalCoins;
        
        // The circle material is indexed by level, so availableUpgradeCircleImages needs an entry
        // for each level from 0 to 5.
        playerBulletCircle.GetComponent<Renderer>().material = availableUpgradeCircleImages[PlayerController.playerBulletLevel];
        playerBulletTypeInt.GetComponent<TextMesh>().text = PlayerController.playerBulletType.ToString();
        PlayerBulletUpgradeCost.GetComponent<TextMesh>().text = "Upgrade cost: " + playerBulletUpgradePrice;
        
        playerPetCircle.GetComponent<Renderer>().material = availableUpgradeCircleImages[PlayerController.playerPetLevel];
        playerPetTypeInt.GetComponent<TextMesh>().text = PlayerController.playerPetType.ToString();
        PlayerPetUpgradeCost.GetComponent<TextMesh>().text = "Upgrade cost: " + playerPetUpgradePrice;
    }

    void calculateUpgradeCost()
    {
        // Bullet price is 5, plus 15 per type, plus 3 per level, e.g. type 1 level 2 costs 5+15+6
        // = 26.
        playerBulletUpgradePrice = 5 + PlayerController.playerBulletType * 15 + PlayerController.playerBulletLevel*3;
        // Pet price is 10, plus 20 per type, plus 5 per level.
        playerPetUpgradePrice = 10 + PlayerController.playerPetType * 20 + PlayerController.playerPetLevel*5;

        // While the pet is hidden its purchase costs 20 more, so type 0 level 0 costs 30.
        if(pet.activeSelf == false) {
            playerPetUpgradePrice += 20;
        }

    }
    IEnumerator inputManager()
    {
        
        if(!canTap) {
            yield break;
        }

        // Acts only on the frame a touch ends or the mouse button is released, so holding does
        // nothing until release.
        if(Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Ended) {
            ray = Camera.main.ScreenPointToRay (Input.touches[0].position);
        } else if(Input.GetMouseButtonUp(0)) {
            ray = Camera.main.ScreenPointToRay (Input.mousePosition);
        } else {
            yield break;
        }

        if (Physics.Raycast (ray, out hitInfo)) {
            GameObject objectHit = hitInfo.transform.gameObject;
            // Buttons are matched by GameObject name, so the scene objects must keep these exact
            // names.
            switch(objectHit.name)
            {
                case "PlayerBulletCircleUpgradeButton":
                    canTap = false;
                    StartCoroutine(reactivateTap());
                    StartCoroutine(animateButton(objectHit));
                    // The price comes from the previous frame's calculateUpgradeCost, because
                    // Update starts this coroutine before recomputing prices.
                    if (PlayerController.totalCoins >= playerBulletUpgradePrice) {
                        PlayerController.totalCoins = PlayerController.totalCoins - playerBulletUpgradePrice;
                        PlayerPrefs.SetInt("TotalCoins", PlayerController.totalCoins);
                        player.GetComponent<PlayerController>().upgradeBulletLevel();
                        playSfx(tapSfx);
                    } else {
                        playSfx(notEnoughCoinSfx);
                        StartCoroutine(runNotEnoughCoinAnim());
                    }
                    yield return new WaitForSeconds(1);
                    break;

                case "PlayerPetCircleUpgradeButton":
                    canTap = false;
                    StartCoroutine(reactivateTap());
                    StartCoroutine(animateButton(objectHit));
                    if (PlayerController.totalCoins >= playerPetUpgradePrice) {
                        PlayerController.totalCoins = PlayerController.totalCoins - playerPetUpgradePrice;
                        PlayerPrefs.SetInt("TotalCoins", PlayerController.totalCoins);
                        player.GetComponent<PlayerController>().upgradePetLevel();
                        playSfx(tapSfx);
                        // The first pet purchase shows the pet that PetController hid in its
                        // Awake.
                        if(pet.activeSelf == false) {
                            pet.SetActive(true);
                        }
                    } else {
                        playSfx(notEnoughCoinSfx);
                        StartCoroutine(runNotEnoughCoinAnim());
                    }
                    yield return new WaitForSeconds(1);
                break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Three pulses of the coin display, started 0.25 s apart.
    /// </summary>
    IEnumerator runNotEnoughCoinAnim()
    {
        StartCoroutine(animateButton(availableCoinsUI));
        yield return new WaitForSeconds(0.25f);
        StartCoroutine(animateButton(availableCoinsUI));
        yield return new WaitForSeconds(0.25f);
        StartCoroutine(animateButton(availableCoinsUI));
        yield return new WaitForSeconds(0.25f);
    }

    IEnumerator animateButton(GameObject _btn)
    {
        Vector3 startingScale = _btn.transform.localScale;
        // The button shrinks to 85% and returns, leaving z unchanged. t gains 9 per second, so
        // each half lasts about 0.11 s.
        Vector3 destinationScale = startingScale * 0.85f;
        float t = 0;

        while (t <= 1.0f){
            t += Time.deltaTime * 9f;
            _btn.transform.localScale = new Vector3(Mathf.SmoothStep(startingScale.x, destinationScale.x, t), Mathf.SmoothStep(startingScale.y, destinationScale.y, t), _btn.transform.localScale.z);
            yield return 0;
        }

        float r = 0;
        if(_btn.transform.localScale.x >= destinationScale.x) {
            while (r <= 1.0f){
                r += Time.deltaTime * 9f;
                _btn.transform.localScale = new Vector3(Mathf.SmoothStep(destinationScale.x, startingScale.x, r), Mathf.SmoothStep(destinationScale.y, startingScale.y, r), _btn.transform.localScale.z);
                yield return 0;
            }
        }
    }

    IEnumerator reactivateTap()
    {
        yield return new WaitForSeconds(1);
        canTap = true;
    }

    private void playSfx(AudioClip _sfx)
    {
        GetComponent<AudioSource>().clip = _sfx;
        // Play is called only when the source is idle, so a sound requested while another is
        // playing is not started.
        if(!GetComponent<AudioSource>().isPlaying) {
            GetComponent<AudioSource>().Play();
        }
    }
}
