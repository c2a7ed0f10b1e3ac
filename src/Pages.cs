/*
 * Pages of the options menu.
 */
public enum Pages { none, settings, credits, rules }
