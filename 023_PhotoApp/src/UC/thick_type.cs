/*
 * Six values, each size paired as black then opacity, so even values are black and odd ones
 * opacity.
 */
namespace PhotoApp.UC;

internal enum thick_type
{
    _small_black=0,_small_opacity=1,
        _middle_black = 2, _middle_opacity = 3,
        _large_black = 4, _large_opacity = 5
   }
