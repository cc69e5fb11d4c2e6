public enum UpgradeParamType {
    IncreasePlayerHealth,
    IncreaseReloadSpeed,
    IncreaseAccuracy,
    IncreaseSizeClip,
    IncreaseBulletSpeed,
    IncreaseBulletDamage
}
