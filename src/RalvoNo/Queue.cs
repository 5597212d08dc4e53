/*
 * Singly linked FIFO queue of objects: Enqueue links a node after back, Dequeue unlinks front, and
 * count alone decides emptiness.
 */
using System;

namespace RalvoNo
{
	public class Queue
	{
		private class Node
		{
			public Node Next;
			public object Value;

			public Node(object Value, Node Next)
			{
				this.Next = Next;
				this.Value = Value;
			}
		}

		public bool Empty
		{
			get { return count == 0; }
		}

		public uint Count
		{
			get { return count; }
		}

		private uint count = 0;
		private Node front = null;
		private Node back = null;
		private Node temp = null;

		public void Enqueue(object obj)
		{
			if (count == 0)
				front = back = new Node(obj, front);
			else
			{
				back.Next = new Node(obj, back.Next);
				back = back.Next;
			}
			count++;
		}

		public object Dequeue()
		{
			temp = front;
			// Dequeue on an empty queue throws. Removing the last item leaves back on the old
			// node, and Enqueue relinks both front and back when count is 0.
			if (count == 0)
				throw new Exception("Can't dequeue from an empty Queue");
			else
				front = front.Next;

			count--;
			return temp.Value;
		}
	}
}
