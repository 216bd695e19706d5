// Stand-in for 2D Toolkit (tk2d): a plain sprite, one quad (see tk2dBaseSprite).
public class tk2dSprite : tk2dBaseSprite
{
}
