namespace Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox
{
    /// <summary>What the Hitbox token request takes: the user's login and password.</summary>
    public class HitboxLoginParameter
    {
        public string login { get; set; }

        public string pass { get; set; }
    }
}
