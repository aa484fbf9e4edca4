using UnityEngine;

public class TestCarousel : MonoBehaviour {

   public GameObject holder;
   CarouselMonsters car;

   // Use this for initialization
   void Start () {
      // A radius of 3 against a focal length of 3000 makes the depth scale nearly 1 for every
      // item.
      car = new CarouselMonsters(holder, 640, 500);
      car.radius = 3;
      car.focalLength = 3000;
      car.floor = 1000;
      car.Init();
   }
   
   // Update is called once per frame
   void Update () {
      if (car != null) {
         // The spin runs once per frame, so its rate depends on frame rate: at 60 fps, 0.01 rad
         // per frame is about 0.6 rad per second.
         car.OnSpin(0.01f);
      }
   }

   public void OnChangeValue() {
      if (car != null) {
         car.OnSpin(0.1f);
      }
   }
}
