// the GuildDonateConfig index, from 1
public enum GuildDonateType
{
}
