/*
 * Balance calculator driven by the calc button. It rounds up a crossing time and turns it into a
 * count of kills made during that time plus a leftover partial kill. It then counts how many
 * further rounds of growing damage fit into tHealth. All intermediate results are logged.
 */
using UnityEngine;

public class Formel : MonoBehaviour
{
    public float tHealth;
    public float tRange;
    public float tSize;
    public float tRate;
    public float tStrength;
    public float tNumber;

    public float zStrength;
    public float zRate;
    public float zRange;
    public float zSpeed;
    public float zHealth;

    void OnGUI()
    {
        if (GUILayout.Button("calc"))
        {
            Calc();
        }
    }

    //x -> time needed to kill
    //tStrength / tRate -> turretMult needed to kill
    //zHealth / (tStrength / tRate) -> zombie kills per technology per minute
    //tHealth / zHealth zombies needed to kill turret
    //(zStrength / zRate) calc zombie strength per sec

    //tRange + tSize -> minimum range of the projectile grid
    //zRange = zombie Range
    //zSpeed = zombie speed / sec
    public void Calc()
    {
        // Example: tRange 10, tSize 2, zRange 1, zSpeed 2, tRate 1 gives 3.5, which the next steps
        // round up to 4; a negative result becomes 0.
        float timeNeeded = (tRange - tSize - zRange) / zSpeed / tRate;

        if (timeNeeded < 0)
            timeNeeded = 0;

        if (timeNeeded > Mathf.FloorToInt(timeNeeded))
            timeNeeded = Mathf.FloorToInt(timeNeeded) + 1;

        float balkenTechNeeded = timeNeeded * tNumber;

        float fullKills = 0;
        float restKillPercentage = 0;
        float restKills = 0;
        if (balkenTechNeeded > 0)
        {
            // Splits the kill count into a whole part and a fractional part. Example: 2.4 gives
            // restKillPercentage 0.4.
            fullKills = (balkenTechNeeded * tStrength) / zHealth;
            restKillPercentage = fullKills - Mathf.FloorToInt(fullKills);
            restKills = fullKills - restKillPercentage;
        }

        if (tStrength > zHealth)
        {
            restKills = timeNeeded;
        }

        float restTime = 0;
        float restTimeDamage = 0;
        if (restKillPercentage > 0)
        {
            // Time to finish the partly damaged one, floored. Example: zHealth 10, fraction 0.4,
            // tNumber 2, tStrength 3, tRate 1 gives (10 - 4) / 6 = 1.
            restTime = (zHealth - zHealth * restKillPercentage) / (tNumber * tStrength / tRate);

            if (restTime > Mathf.FloorToInt(restTime))
                restTime = Mathf.FloorToInt(restTime);

            restTimeDamage = restTime * (1 * (zStrength / zRate));

            // A fraction strictly between 0 and 1 always becomes 1 here, counting the partial kill
            // as a whole one.
            if (restKillPercentage > Mathf.FloorToInt(restKillPercentage))
                restKillPercentage = Mathf.FloorToInt(restKillPercentage) + 1;
        }

        // Time per kill at the combined rate, rounded up to a whole number.
        float zombieKillEP = zHealth / (tNumber * tStrength / tRate);

        if (zombieKillEP > Mathf.FloorToInt(zombieKillEP))
            zombieKillEP = Mathf.FloorToInt(zombieKillEP) + 1;

        float damage = 0;
        float damageFinal = 0;
        int d = 1;
        // Damage accumulates triangularly: step d adds zombieKillEP * d * zStrength / zRate.
        // Example: zombieKillEP 2, ratio 1, tHealth 20 and no restTimeDamage give totals 2, 6, 12,
        // 20, 30. The step reaching 30 exceeds 20, so d ends at 4.
        while (true)
        {
            damage = zombieKillEP * (d * (zStrength / zRate)) + damageFinal;
            // Stops on NaN, for example 0/0 from zero zStrength and zRate, or when damage stops
            // growing, as with zero zStrength. Without this the loop would never end.
            if (float.IsNaN(damage) || damage <= damageFinal)
                break;
            damageFinal = damage;
            if (damage > tHealth - restTimeDamage)
            {
                d -= 1;
                break;
            }

            d += 1;
        }
        Debug.Log("count: " + d);
        Debug.Log("fullKills: " + fullKills + " restKill: " + restKillPercentage);
        Debug.Log("restTime: " + restTime);
        // Sums the rounds that fit, the whole and fractional kill count, and the partial kill
        // rounded up to 1.
        Debug.Log("kills: " + (d + fullKills + restKillPercentage));
    }
}
