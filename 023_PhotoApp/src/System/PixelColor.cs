/*
 * Holds one pixel's four 8-bit channels, declared in blue, green, red, alpha order.
 */
namespace System;

public struct PixelColor
{
    public byte Blue;
    public byte Green;
    public byte Red;
    public byte Alpha;
}
