/*
 * Maps one survey question to an item in the DynamoDB "Surveys" table through the AWS object
 * persistence attributes. question_id is the hash key, and every other property is stored as an
 * attribute of the same name.
 */
using System;
using System.Collections.Generic;
using Amazon.DynamoDBv2.DataModel;
using ThirdParty.Json.LitJson;

[DynamoDBTable("Surveys")]
public class SurveyQuestionDTO {
	[DynamoDBHashKey]
	public string question_id { get; set; }
	[DynamoDBProperty]
	public string question_text {get; set; }
	[DynamoDBProperty]
	public List<string> answer_text { get; set; }
	[DynamoDBProperty]
	public string question_type { get; set; }
	[DynamoDBProperty]
	public int question_rewards { get; set; }
	[DynamoDBProperty]
	public bool priority { get; set; }
	[DynamoDBProperty]
	public DateTime date_created { get; set; }
}
