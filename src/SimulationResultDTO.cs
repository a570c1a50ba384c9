/*
 * Maps one simulation result to an item in the DynamoDB "Simulations" table through the AWS SDK
 * object-persistence attributes. sim_id is the table's hash key. Two global secondary indexes let
 * results be queried by simulating user or by defending user, each ordered by epoc_time.
 */
using Amazon.DynamoDBv2.DataModel;

using System.Collections.Generic;
using System;

[DynamoDBTable("Simulations")]
public class SimulationResultDTO
{

    [DynamoDBHashKey]
    public string sim_id { get; set; }

    /// <summary>
    /// epoc_time is the range key of both indexes, and the strings must match the index names
    /// defined on the table.
    /// </summary>
    [DynamoDBGlobalSecondaryIndexRangeKey(new string[] { "simulating_user_id-epoc_time-index", "defending_user_id-epoc_time-index" })]
    public int epoc_time { get; set; }

    [DynamoDBGlobalSecondaryIndexHashKey("simulating_user_id-epoc_time-index")]
    public string simulating_user_id { get; set; }

    [DynamoDBProperty]
    public string simulating_user_name { get; set; }

    [DynamoDBGlobalSecondaryIndexHashKey("defending_user_id-epoc_time-index")]
    public string defending_user_id { get; set; }
    
    [DynamoDBProperty]
    public string defending_user_name { get; set; }

    [DynamoDBProperty]
    public float percent_grid_destroyed { get; set; }

    [DynamoDBProperty]
    public float energy_collected { get; set; }
    
    [DynamoDBProperty]
    public int credits_earned { get; set; }

    [DynamoDBProperty]
    public string replay_link { get; set; }

    [DynamoDBProperty]
    public DateTime timestamp { get; set; }

    /// <summary>
    /// The list is stored under the attribute name "enemies" instead of the property name.
    /// </summary>
    [DynamoDBProperty("enemies")]
    public List<EnemiesUsedDTO> enemiesUsed { get; set; }

}
