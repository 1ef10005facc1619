/* Stand-in for msvcr70.dll's _controlfp: a floating-point control word of its own, whose masked
 * bits take the new value's. */
static unsigned controlWord;

unsigned _controlfp(unsigned value, unsigned mask)
{
    controlWord = (controlWord & ~mask) | (value & mask);
    return controlWord;
}
