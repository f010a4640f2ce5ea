// The engine names its metadata block both NativeMetadata and lw; both are one block type.
global using NativeMetadata = ImagingFramework.lw;
