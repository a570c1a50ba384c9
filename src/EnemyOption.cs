/*
 * Holds per-level stat arrays for one unit type and tracks its production queue. The constructor
 * copies the current level's load time, cost and zbs into fields, and the load-time methods
 * combine the next completion time with the units still queued.
 */
using System;
using UnityEngine;

public class EnemyOption  {
    public string type;
    public int level;
    public int[] zbs;
    public int[] cost;
    public int[] secondsToLoad;
    public int timeToLoad;
    public int currentCost;
    public int currentZbs;
    public DateTime timeNextCompleted;
    public int amountQueued;
    public int amountLoaded;
    public float[] speed;
    public float[] fireRate;
    public float[] range;
    public float[] attackPower;
    public float[] health;

    /// <summary>
    /// Each array is indexed by level, so level must be a valid index into secondsToLoad, cost and
    /// zbs. The current values are read once here, so a later change to level does not update them.
    /// </summary>
    public EnemyOption(string type, int level, int[] zbs, int[] cost, int[] secondsToLoad, DateTime timeNextCompleted, int amountQueued, int amountLoaded, float[] speed, float[] fireRate, float[] range, float[] attackPower, float[] health) {
        this.type = type;
        this.level = level;
        this.zbs = zbs;
        this.cost = cost;
        this.secondsToLoad = secondsToLoad;
        this.timeNextCompleted = timeNextCompleted;
        this.amountQueued = amountQueued;
        this.amountLoaded = amountLoaded;
        this.speed = speed;
        this.fireRate = fireRate;
        this.range = range;
        this.attackPower = attackPower;
        this.health = health;
        this.timeToLoad = secondsToLoad[level];
        this.currentCost = cost[level];
        this.currentZbs = zbs[level];
    }

    public TimeSpan GetLoadTimeRemaining() {
        if (amountQueued > 0) {
            // Measured against UTC, so timeNextCompleted is expected in UTC. The result goes
            // negative once that time has passed.
            TimeSpan remaining = timeNextCompleted - DateTime.UtcNow;
            // Each queued unit after the first adds a full timeToLoad. With 3 queued, a timeToLoad
            // of 10 and the next unit due in 4s, the total is 4 + 20 = 24s.
            TimeSpan toAdd = new TimeSpan(0, 0, (amountQueued - 1) * timeToLoad);
            return remaining.Add(toAdd);
        } else {
            return TimeSpan.Zero;
        }
    }

    public double GetLoadTimeRemainingInSeconds() {
        return GetLoadTimeRemaining().TotalSeconds;
    }
}
