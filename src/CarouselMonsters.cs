/*
 * Places a holder's children on a horizontal ring and projects them to 2D with a perspective
 * divide, so nearer items draw larger. Each child needs a HolderProperties component, which keeps
 * its 3D position and angle between calls. Init spaces the children a third of a turn apart from
 * angle zero, and OnSpin adds the step to every stored angle and recomputes position and scale.
 */
using UnityEngine;

public class CarouselMonsters {

   public float viewWidth;
   public float viewHeight;

   public float vanishingPointX;
   public float vanishingPointY;

   public float Speed = 1f;
   public float focalLength =  500f;
   public int floor = 1000;
   public float radius = 200f;
   public int nItem;

   public float angleSpeed;

   public GameObject holder;

   public CarouselMonsters(GameObject hol, float viewW, float viewH) {
      this.holder = hol;
      this.nItem = 3;
      this.viewWidth = viewW;
      this.viewHeight = viewH;
      this.vanishingPointX = 0f;
      this.vanishingPointY = 0f;
   }

   public void Init() {
      float angle = 2 * Mathf.PI / 3;

      int ind = 0;
      foreach (Transform item in holder.transform) {
         float itemAngle = angle*ind++;
                   
         HolderProperties holProps = item.GetComponent<HolderProperties>();
         holProps.xpos3D = radius*Mathf.Cos(itemAngle);
         holProps.zpos3D = radius*Mathf.Sin(itemAngle);
         holProps.ypos3D = floor;
         holProps.currentAngle = itemAngle;

         // The depth factor is focalLength/(focalLength+z); with the defaults (500, radius 200) it
         // runs from 500/300≈1.67 at z=-200 to 500/700≈0.71 at z=200, and radius must stay below
         // focalLength to keep the divisor positive.
         float dfactor = focalLength/(focalLength+holProps.zpos3D);
         item.transform.localScale = new Vector3(dfactor, dfactor);

         float posX = vanishingPointX+holProps.xpos3D*dfactor;
         float posY = vanishingPointY+holProps.ypos3D*dfactor;
         item.transform.position = new Vector3(posX,posY);             
      }
   }

   public void OnSpin(float angleSpeed) {
      foreach (Transform item in holder.transform) { 
         HolderProperties holProps = item.GetComponent<HolderProperties>();

         holProps.currentAngle = holProps.currentAngle+angleSpeed;
         holProps.xpos3D = radius*Mathf.Cos(holProps.currentAngle);
         holProps.zpos3D = radius*Mathf.Sin(holProps.currentAngle);
         float dfactor = focalLength/(focalLength+holProps.zpos3D);
         item.transform.localScale = new Vector3(dfactor, dfactor);

         float posX = vanishingPointX+holProps.xpos3D*dfactor;
         float posY = vanishingPointY+holProps.ypos3D*dfactor;
         item.transform.position = new Vector3(posX,posY);      

      }
   }
}
