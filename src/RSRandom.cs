/*
 * Produces a repeatable pseudo-random sequence from one static seed, multiplying it by 16807
 * modulo 2147483647 on every draw; the same seed and call order give the same values.
 */
using UnityEngine;

public class RSRandom {

static uint seed = 1;


public static int Random( int n )
{
// Uses n+1 buckets: with n=5 and a draw of 0.5, floor(3.0) gives 3, so results span 0 through 5.
int result = Mathf.FloorToInt( NextDouble() * ( n+1 ) );

return result;
}

//returns a random in the set of floats between 0 and n, inclusive of n
public static float Value( float n = 1f )
{
float result = NextDouble() * n;
return result;
}

//returns: min <= n < max, or min <= n <= max when include is true
public static int Range( int min, int max, bool include=false )
{
// With min=2 and max=5, the span is 3 and results are 2 to 4; include adds a bucket, giving 2 to
// 5.
int result = Mathf.FloorToInt( NextDouble() * ( max-min+(include ? 1 : 0) ) ) + min;
return result;
}

//Sets the seed of a new sequence of pseudo-random integers to be produced by subsequent calls
//of random function. Any integer value can be used as a seed, but the same
//value will always generate the same sequence of numbers.
public static void SetSeed( int newSeed )
{
SetSeed( (uint)newSeed );
}


public static void SetSeed( uint newSeed )
{
// A zero seed would stay zero on every step.
if ( newSeed == 0 )
newSeed = 1;
seed = newSeed;
// Advances once, so the first value drawn is two steps past newSeed.
Generate();
}

public static uint GetSeed()
{
return seed;
}

static uint NextInt()
{
return Generate();
}

static float NextDouble()
{
return (float)Generate() / int.MaxValue;
}

static uint Generate()
{
return seed = (uint)( ( 16807UL * seed ) % 2147483647 );
}

public static int WeightedRandom( int min, int max, float gamma )
{
int range = max - min + 1;
// A gamma above 1 skews results toward min: a draw of 0.5 with gamma 2 gives 0.25, or 2 when min=0
// and max=9.
int i = Mathf.FloorToInt( min + Mathf.Pow( Value( 1 ), gamma ) * range );

return i;
}





}
