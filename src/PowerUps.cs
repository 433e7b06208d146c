using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-level owner of the power-up instances. It instantiates each prefab and keeps the PowerUp
/// components indexed by PowerUpType. Every static accessor goes through the instance whose Awake
/// ran last.
/// </summary>
public class PowerUps : MonoBehaviour
{
    public GameObject[]     powerUpPrefabs = new GameObject[0];

    private List<PowerUp>   powerUps = new List<PowerUp>();
    private static PowerUps powerUpManager = null;
    /// <summary>
    /// Shared buffer that GetActivePowerUps clears on every call. Only the array it returns
    /// outlives the call.
    /// </summary>
    private static BetterList<PowerUp> activeList = new BetterList<PowerUp>();

    ////////////////////////////////////////////////
    public static List<PowerUp> GetPowerUps()
    /// <summary>
    /// Returns powerups.
    /// </summary>
    {
        return powerUpManager.powerUps != null ? powerUpManager.powerUps : new List<PowerUp>();
    }

    private void Awake()
    {
        // A later Awake replaces this reference, so all static accessors then read that newer
        // instance's list.
        powerUpManager = this;

        for (int i = 0; i < powerUpPrefabs.Length; i++)
        {
            GameObject go = Instantiate(powerUpPrefabs[i]) as GameObject;

            // Prefabs without a PowerUp component are skipped, so the list can end up shorter than
            // powerUpPrefabs.
            if (go != null)
            {
                PowerUp powerUpStat = go.GetComponent<PowerUp>();

                if (powerUpStat != null)
                {
                    powerUps.Add(powerUpStat);
                }
            }
        }

        // we want to make sure this array is in the same order as the enum
        powerUps.Sort(delegate(PowerUp a, PowerUp b)
        {
            // All accessors index this list by (int)PowerUpType. That only lines up if each enum
            // value from zero upward has exactly one prefab. A gap or a duplicate shifts every
            // later lookup.
            return a.powerUpType.CompareTo(b.powerUpType);
        });
    }

    ////////////////////////////////////////////////
    public static void OnActivated(PowerUpType powerUp, Ball currentBall)
    /// <summary>
    /// Notify powerup that it has been activated.
    /// </summary>
    {
        if (powerUpManager == null)
        {
            return;
        }

        // Types past the end of the loaded list are ignored without any notice.
        if ((int)powerUp >= powerUpManager.powerUps.Count)
        {
            return;
        }

        powerUpManager.powerUps[(int)powerUp].OnActivated(currentBall);
    }

    ////////////////////////////////////////////////
    public static void OnDeactivated(PowerUpType powerUp, Ball currentBall)
    /// <summary>
    /// Notify powerup that it has been deactivated.
    /// </summary>
    {
        if (powerUpManager == null)
        {
            return;
        }

        if ((int)powerUp >= powerUpManager.powerUps.Count)
        {
            return;
        }

        powerUpManager.powerUps[(int)powerUp].OnDeactivated(currentBall);
    }

    ////////////////////////////////////////////////
    public static PowerUp GetActivePowerUp(PowerUpType powerUp)
    /// <summary>
    /// Returns powerup object of this type
    /// </summary>
    {
        if (powerUpManager == null)
        {
            return null;
        }

        // Out-of-range types fall back to the first entry rather than null. Null is returned only
        // when no manager exists.
        if ((int)powerUp >= powerUpManager.powerUps.Count)
        {
            return powerUpManager.powerUps[0];
        }

        return powerUpManager.powerUps[(int)powerUp];
    }

    ////////////////////////////////////////////////
    public static PowerUp[] GetActivePowerUps(List<PowerUpType> powerUps)
    /// <summary>
    /// Returns powerup objects of each type on list
    /// </summary>
    {
        if (powerUpManager == null)
        {
            return new PowerUp[0];
        }

        activeList.Clear();

        for (int i = 0; i < powerUps.Count; i++)
        {
            // Unknown types are dropped. If none remain, the first entry is added, so the array
            // always has at least one element.
            if ((int)powerUps[i] >= powerUpManager.powerUps.Count)
            {
                continue;
            }

            activeList.Add(powerUpManager.powerUps[(int)powerUps[i]]);
        }

        // power ups should not be able to return 0 length array
        if (activeList.Count == 0)
        {
            activeList.Add(powerUpManager.powerUps[0]);
        }

        return activeList.ToArray();
    }

    ////////////////////////////////////////////////
    public static void OnRecharged(PowerUpType powerUp)
    /// <summary>
    /// Notify powerup that it has been charged and ready to use.
    /// </summary>
    {
        if (powerUpManager == null)
        {
            return;
        }

        if ((int)powerUp >= powerUpManager.powerUps.Count)
        {
            return;
        }

        // After playing the sound, owned counts and prices are re-read for every inventory
        // power-up.
        GameManager.Instance.PlaySound(powerUpManager.powerUps[(int)powerUp].powerUpSound, 0.8f);

        CachePowerUpCounts();
    }

    ////////////////////////////////////////////////
    public static void PlayPowerUpSound(PowerUpType powerUp)
    /// <summary>
    /// Plays the power up sound associated with the power up.
    /// </summary>
    {
        // No manager or range guard here, so the caller must pass a type inside the loaded list.
        GameManager.Instance.PlaySound(powerUpManager.powerUps[(int)powerUp].powerUpSound, 0.8f);
    }

    ////////////////////////////////////////////////
    public static int GetMaxPowerUpTypes()
    /// <summary>
    /// Returns the maximum number of power ups we can have due to a static asset limit on number of icons on the swipe bar.
    /// </summary>
    {
        // hard limit of 10 since these are on swipe bar assets
        return 10;
    }

    ////////////////////////////////////////////////
    public static string GetPowerUpIcon(PowerUpType powerUp)
    /// <summary>
    /// Returns the sprite name of the powerup.
    /// </summary>
    {
        // Sprite names. None and any unlisted value use the generic button sprite.
        switch (powerUp)
        {
            case PowerUpType.ThreeMoreBalls:
                return "icon_get3more";
            case PowerUpType.SlowMoBall:
                return "icon_slowtime";
            case PowerUpType.TripleBall:
                return "icon_triple";
            case PowerUpType.ClusterBalls:
                return "icon_cluster";
            case PowerUpType.MagnetHoles:
                return "icon_magnet";
            case PowerUpType.LaneChargers:
                return "icon_lanecharger";
            case PowerUpType.SweetShot:
                return "icon_cupcharger";
            case PowerUpType.StraightShot:
                return "icon_sshot";
            case PowerUpType.MultiBall:
                return "icon_multi";
                
            default:
            case PowerUpType.None:
                return "button_powerup";
        }
    }

    public static string GetPowerUpCommodityKey(PowerUpType powerUpType)
    {
        switch (powerUpType)
        {
        case PowerUpType.ClusterBalls:
            return "ClusterBall";
        case PowerUpType.LaneChargers:
            return "LaneCharger";
        case PowerUpType.StraightShot:
            return "StraightShot";
        case PowerUpType.SweetShot:
            return "SweetShot";
        case PowerUpType.ThreeMoreBalls:
            return "ExtraBall";
        case PowerUpType.TripleBall:
            return "TripleBall";
        case PowerUpType.SlowMoBall:
            return "SlowTime";
        case PowerUpType.MagnetHoles:
            // MagnetHoles has no store key. It returns an empty string like an unknown type, but
            // without logging an error.
            return string.Empty;
        case PowerUpType.MultiBall:
            return "MultiBall";

        default:
            Cymetec.GDK.Logger.LogError(string.Format("PowerUps: GetPowerUpCommodityKey: could not find CommodityKey for powerup {0}", powerUpType), Cymetec.GDK.Logger.Channel.DEBUG);
            return string.Empty;
        }
    }
        
    ////////////////////////////////////////////////
    public static string GetPowerUpName(PowerUpType powerUp)
    /// <summary>
    /// Returns the name of the powerup.
    /// </summary>
    {
        // Types past the loaded list read as "n/a".
        if ((int)powerUp >= powerUpManager.powerUps.Count)
        {
            return "n/a";
        }

        return powerUpManager.powerUps[(int)powerUp].displayName;
    }

    ////////////////////////////////////////////////
    public static string GetPowerUpDescription(PowerUpType powerUp)
    /// <summary>
    /// Returns the description of the powerup.
    /// </summary>
    {
        if ((int)powerUp >= powerUpManager.powerUps.Count)
        {
            return "n/a";
        }

        return powerUpManager.powerUps[(int)powerUp].description;
    }

    ////////////////////////////////////////////////
    public static decimal GetPowerUpCost(PowerUpType powerUp)
    /// <summary>
    /// Returns the cost of the powerup.
    /// </summary>
    {
        if ((int)powerUp >= powerUpManager.powerUps.Count)
        {
            return 0;
        }

        return powerUpManager.powerUps[(int)powerUp].cost;
    }

    ////////////////////////////////////////////////
    public static string GetPowerUpCostString(PowerUpType powerUp)
    /// <summary>
    /// Returns the cost of the powerup.
    /// </summary>
    {
        if ((int)powerUp >= powerUpManager.powerUps.Count)
        {
            return "0.00";
        }
         
        // F2 always gives two decimals, e.g. 2m becomes "2.00" and 0.995m becomes "1.00". The
        // separator follows the current culture.
        return powerUpManager.powerUps[(int)powerUp].cost.ToString("F2");
    }
    
    ////////////////////////////////////////////////
    public static int GetPowerUpCount(PowerUpType powerUp)
    /// <summary>
    /// Returns the snapshot number of the powerup this client has.
    /// </summary>
    {
        // These getters index directly, so the manager must exist and the type must be in range.
        return powerUpManager.powerUps[(int)powerUp].count;
    }

    ////////////////////////////////////////////////
    public static Color GetPowerUpCountColor(PowerUpType powerUp)
    /// <summary>
    /// Returns the color for powerup count.
    /// </summary>
    {
        return powerUpManager.powerUps[(int)powerUp].countColor;
    }

    ////////////////////////////////////////////////
    public static Color GetPowerUpDescriptionColor(PowerUpType powerUp)
    /// <summary>
    /// Returns the color for powerup description.
    /// </summary>
    {
        return powerUpManager.powerUps[(int)powerUp].descriptionColor;
    }

    ////////////////////////////////////////////////
    public static Color GetPowerUpHighlightColor(PowerUpType powerUp)
    /// <summary>
    /// Returns the numerical highlight color in a powerup description.
    /// </summary>
    {
        return powerUpManager.powerUps[(int)powerUp].highlightColor;
    }

    ////////////////////////////////////////////////
    public static bool IsOnlyIAP(PowerUpType powerUp)
    /// <summary>
    /// Returns the IAP state of the powerup.
    /// </summary>
    {
        // True for every power-up not flagged as an inventory item.
        return !powerUpManager.powerUps[(int)powerUp].isInventoryItem;
    }

    /// <summary>
    /// Copies owned count and USD price from the GDK into each PowerUp. Non-inventory and
    /// deprecated entries are skipped and keep their old count and cost. The game is told to
    /// refresh afterwards.
    /// </summary>
    public static void CachePowerUpCounts()
    {
        for (int i = 0; i < powerUpManager.powerUps.Count; ++i)
        {
            PowerUp powerupStats = powerUpManager.powerUps[i];

            if (!powerupStats.isInventoryItem || powerupStats.isDeprecated)
            {
                continue;
            }

            powerupStats.count = GameManager.GetGDK().GetPowerUpCount(powerupStats.powerUpType);

            // Always fetched in USD, whatever the player's region.
            powerupStats.cost = GameManager.GetGDK().GetPowerUpCost(powerupStats.powerUpType, "USD");
        }

        GameManager.RefreshPowerUpCounts();
    }
}
