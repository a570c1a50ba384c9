/// <summary>
/// Holds one string constant per online achievement: completing zones 1 to 11, earning stars,
/// simulation milestones, and building, constructing or destroying each structure such as
/// batteries, connectors, bamboo fields, solar fields, solar turrets, wind turbines and CSP towers.
/// The class is static and has only const fields, so it is never instantiated and callers read each
/// identifier as GPGSIds plus the field name. Every field holds a distinct string, so no two
/// achievement names share an identifier. The fields carry no logic of their own: unlocking or
/// reporting an achievement happens wherever these strings are passed on.
/// </summary>
public static class GPGSIds
{
	public const string achievement_battery_builder = "ACHIEVEMENT_ID_BATTERY_BUILDER";
	public const string achievement_earn_2_stars = "ACHIEVEMENT_ID_EARN_2_STARS";
	public const string achievement_complete_zone_10 = "ACHIEVEMENT_ID_COMPLETE_ZONE_10";
	public const string achievement_complete_zone_11 = "ACHIEVEMENT_ID_COMPLETE_ZONE_11";
	public const string achievement_simulator = "ACHIEVEMENT_ID_SIMULATOR";
	public const string achievement_wind_trubine_destroyer = "ACHIEVEMENT_ID_WIND_TURBINE_DESTROYER";
	public const string achievement_power_bounty = "ACHIEVEMENT_ID_POWER_BOUNTY";
	public const string achievement_electric_rewards = "ACHIEVEMENT_ID_ELECTRIC_REWARDS";
	public const string achievement_csp_tower_constructor = "ACHIEVEMENT_ID_CSP_TOWER_CONSTRUCTOR";
	public const string achievement_connector_destroyer = "ACHIEVEMENT_ID_CONNECTOR_DESTROYER";
	public const string achievement_helping_hand = "ACHIEVEMENT_ID_HELPING_HAND";
	public const string achievement_csp_tower_builder = "ACHIEVEMENT_ID_CSP_TOWER_BUILDER";
	public const string achievement_wind_turbine_constructor = "ACHIEVEMENT_ID_WIND_TURBINE_CONSTRUCTOR";
	public const string achievement_recycler = "ACHIEVEMENT_ID_RECYCLER";
	public const string achievement_solar_field_constructor = "ACHIEVEMENT_ID_SOLAR_FIELD_CONSTRUCTOR";
	public const string achievement_connector_builder = "ACHIEVEMENT_ID_CONNECTOR_BUILDER";
	public const string achievement_bamboo_field_destroyer = "ACHIEVEMENT_ID_BAMBOO_FIELD_DESTROYER";
	public const string achievement_expert_simulator = "ACHIEVEMENT_ID_EXPERT_SIMULATOR";
	public const string achievement_bamboo_builder = "ACHIEVEMENT_ID_BAMBOO_BUILDER";
	public const string achievement_simulation_domination = "ACHIEVEMENT_ID_SIMULATION_DOMINATION";
	public const string achievement_solar_turret_constructor = "ACHIEVEMENT_ID_SOLAR_TURRET_CONSTRUCTOR";
	public const string achievement_battery_constructor = "ACHIEVEMENT_ID_BATTERY_CONSTRUCTOR";
	public const string achievement_bamboo_constructor = "ACHIEVEMENT_ID_BAMBOO_CONSTRUCTOR";
	public const string achievement_solar_field_destroyer = "ACHIEVEMENT_ID_SOLAR_FIELD_DESTROYER";
	public const string achievement_solar_turret_builder = "ACHIEVEMENT_ID_SOLAR_TURRET_BUILDER";
	public const string achievement_connector_constructor = "ACHIEVEMENT_ID_CONNECTOR_CONSTRUCTOR";
	public const string achievement_experienced_simulator = "ACHIEVEMENT_ID_EXPERIENCED_SIMULATOR";
	public const string achievement_solar_turret_destroyer = "ACHIEVEMENT_ID_SOLAR_TURRET_DESTROYER";
	public const string achievement_nova_to_arc_2 = "ACHIEVEMENT_ID_NOVA_TO_ARC_2";
	public const string achievement_wind_turbine_builder = "ACHIEVEMENT_ID_WIND_TURBINE_BUILDER";
	public const string achievement_csp_tower_destroyer = "ACHIEVEMENT_ID_CSP_TOWER_DESTROYER";
	public const string achievement_complete_zone_1 = "ACHIEVEMENT_ID_COMPLETE_ZONE_1";
	public const string achievement_complete_zone_2 = "ACHIEVEMENT_ID_COMPLETE_ZONE_2";
	public const string achievement_complete_zone_3 = "ACHIEVEMENT_ID_COMPLETE_ZONE_3";
	public const string achievement_complete_zone_4 = "ACHIEVEMENT_ID_COMPLETE_ZONE_4";
	public const string achievement_complete_zone_5 = "ACHIEVEMENT_ID_COMPLETE_ZONE_5";
	public const string achievement_complete_zone_6 = "ACHIEVEMENT_ID_COMPLETE_ZONE_6";
	public const string achievement_complete_zone_7 = "ACHIEVEMENT_ID_COMPLETE_ZONE_7";
	public const string achievement_complete_zone_8 = "ACHIEVEMENT_ID_COMPLETE_ZONE_8";
	public const string achievement_complete_zone_9 = "ACHIEVEMENT_ID_COMPLETE_ZONE_9";
	public const string achievement_energetic_compensation = "ACHIEVEMENT_ID_ENERGETIC_COMPENSATION";
	public const string achievement_simulate_this = "ACHIEVEMENT_ID_SIMULATE_THIS";
	public const string achievement_master_simulator = "ACHIEVEMENT_ID_MASTER_SIMULATOR";
	public const string achievement_my_first_star = "ACHIEVEMENT_ID_MY_FIRST_STAR";
	public const string achievement_battery_destroyer = "ACHIEVEMENT_ID_BATTERY_DESTROYER";
	public const string achievement_solar_field_builder = "ACHIEVEMENT_ID_SOLAR_FIELD_BUILDER";
	public const string achievement_denied = "ACHIEVEMENT_ID_DENIED";
}
