/*
 * Exposes one static, parameterless RequestReview method; calling it has no effect.
 */
using UnityEngine;

public class NativeReviewRequest {

	public static void RequestReview () {

    }

}
