// The inspector attributes ([Show], [OnChanged], [ShowType], [Popup]) are used across the game's files
// without importing their namespace.
global using Better.Attributes;
